/*
 * Shows a web page in a page kept inside the iOS safe area, and runs open and close animations as
 * the page appears and disappears. On appearing it shows an internet popup when the connection
 * check fails; otherwise it runs a login check and calls RefreshData only when that check returns
 * true.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocElcWebView : ContentPage
    {
        public DocElcWebView()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            Browser.Source = "https://www.insurer.example/PaymentCertificate/";
        }

        private void RefreshData()
        {
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The animation is given the last entry of the navigation stack, which is the top
            // page.
            await PublicClass.AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if (!PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                PublicClass.FunctionLogin function = new PublicClass.FunctionLogin();
                if (function.ShowNavigationLogin(Navigation))
                    RefreshData();
            }
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // The count check keeps the Count - 1 index from reading an empty stack.
            if (Navigation.NavigationStack.Count > 0)
                await PublicClass.AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
    }
}
