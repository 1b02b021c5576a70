// Missing page: the event banner LandingPage pops up for a logged-in customer (GW GetDataPopupEventInfo).
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace CustomerApp.Views
{
    public partial class PopupEvent : PopupPage
    {
        public PopupEvent(string eventCode, string bannerUrl)
        {
            InitializeComponent();
            ImageEvent.Source = bannerUrl;
        }

        async void Close_Tapped(object sender, EventArgs e) => await PopupNavigation.Instance.PopAsync();
    }
}
