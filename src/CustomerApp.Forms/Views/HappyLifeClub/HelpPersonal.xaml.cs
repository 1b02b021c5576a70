/*
 * Shows a help page that points its Browser at a fixed web address and sets up the shared tab
 * menu; each time it appears it animates in, then either pushes a no-internet popup or refreshes,
 * and it animates out on disappearing.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Device = Xamarin.Forms.Device;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPersonal : ContentPage
    {
        public HelpPersonal()
        {
			InitializeComponent();

            // Keeps iOS content inside the safe area, clear of the status bar.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), true);
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "HelpPersonal", this, true, false, false);

            Browser.Source = "https://www.insurer.example/HappyLifeClub/th/AssistanceLine";
        }

        private void RefreshData() 
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await PublicClass.AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // With no connection only the popup is pushed and no refresh happens.
            if (!PublicClass.publicClassApi.CheckConnect())
            {
                PopUpInternetPage m = new PopUpInternetPage();
                await Navigation.PushPopupAsync(m);
            }
            else 
            {
                RefreshData();
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // Guards the Count - 1 index, which would be out of range on an empty stack.
            if (Navigation.NavigationStack.Count > 0)
                await PublicClass.AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
    }
}
