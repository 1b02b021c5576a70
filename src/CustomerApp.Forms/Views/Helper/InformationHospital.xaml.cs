/*
 * Base page that plays open and close animations. Each time it appears, it checks connectivity and
 * then either shows a connection popup or calls RefreshData.
 */
using CustomerApp.PublicClass;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationHospital : ContentPage
    {

        public InformationHospital()
        {
            InitializeComponent();

        }

        public InformationHospital(object data)
        {
            InitializeComponent();
        }

        private void RefreshData()
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The last NavigationStack entry is the topmost page. It is animated together with
            // this page, and the connection check waits until the animation finishes.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                RefreshData();
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // The Count check keeps the Count - 1 index from becoming -1, which would throw when
            // the stack is empty at disappearance.
            if (Navigation.NavigationStack.Count > 0) await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
    }
}
