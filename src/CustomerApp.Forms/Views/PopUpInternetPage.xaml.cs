/*
 * Popup that RemoveAccount pushes when its connection check fails. Closing it clears the whole
 * popup stack. The button handler also opens a LandingPage on the main page's navigation.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    public partial class PopUpInternetPage : PopupPage
    {
        public PopUpInternetPage()
        {
            InitializeComponent();
        }

        private void OnLogin(object sender, EventArgs e)
        {
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            return false;
        }
        private async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        private async void OnButtonClicked(object sender, EventArgs args)
        {
            // Popups are cleared first so that LandingPage is pushed onto the main navigation
            // stack with no popup left above it. The false argument pushes it without animation.
            await PopupNavigation.Instance.PopAllAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new LandingPage(), false);
        }
    }
}
