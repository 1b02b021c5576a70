/*
 * Shows the given URL in the page's web view, keeps content inside the iOS safe area, and pops the
 * page off the navigation stack when the close image is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowWebView : ContentPage
    {

        /// <summary>
        /// This is false while a pop is awaited, so extra taps during that time do nothing.
        /// </summary>
        bool FlagClick = true;
        public ShowWebView(string url)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);


            WebTestHtml.Source = url;

            imageClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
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
