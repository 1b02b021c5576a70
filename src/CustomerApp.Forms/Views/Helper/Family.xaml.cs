/*
 * Page that plays an opening animation against the topmost stacked page when shown, then either
 * pushes an offline popup or refreshes its data, and plays a closing animation when hidden.
 */
using CustomerApp.PublicClass;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Family : ContentPage
    {
        public Family()
        {
            InitializeComponent();
        }

        private void RefreshData()
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // Data is refreshed only when the connection check passes; otherwise the internet
            // popup is shown instead.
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

            // This keeps the Count - 1 index from becoming -1 when the stack is empty.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
    }
}
