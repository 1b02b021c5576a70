/*
 * Shows the Petition page inside the app's responsive main menu and animates it when it opens and
 * closes. Each time it appears, it checks the connection. If offline it pushes the internet popup;
 * otherwise it runs the login check and calls RefreshData, which is currently empty.
 */
using CustomerApp.Controller;
using CustomerApp.PublicClass;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Petition : ContentPage
    {
        public Petition()
        {
            InitializeComponent();

            // Keeps content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
            //setMain menu
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Petition", this, true, false, true);
        }

        void RefreshData()
        {

        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Animates the last entry of the navigation stack, passing this page as the second
            // argument.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            if (!PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                var function = new FunctionLogin();
                // RefreshData runs only when ShowNavigationLogin returns true.
                if (function.ShowNavigationLogin(Navigation)) RefreshData();
            }
        }
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without the Count check, an empty stack would make the index -1 and throw.
            if (Navigation.NavigationStack.Count > 0) await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
    }
}
