/*
 * Shows a web page from the URL passed to the constructor, with a tappable close image that pops
 * this page off the navigation stack. The constructor builds the XAML controls, turns on iOS
 * safe-area insets, then sets the web view's source and wires the close tap.
 */
using System;
using Plugin.FirebasePushNotification;
using Plugin.Geolocator;
using PanCardView.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace CustomerApp.Views
{
    public partial class WebLanding : Xamarin.Forms.ContentPage
    {
        public WebLanding(string url)
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            SetUrlWebView(url);
        }

        string UDID = "";
        bool FlagClick = true;
        bool permisStatus = true;

        void SetUrlWebView(string url)
        {
            WebTestHtml.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.VerticalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.Source = url;

            imageClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    // FlagClick stays false while PopAsync is awaited, so repeated taps can't
                    // start a second pop.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PopAsync();
                        FlagClick = true;
                    }
                })
            });
        }
    }
}
