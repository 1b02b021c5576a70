/*
 * Shows an emergency-contact page. The constructor sets the banner image and makes a tap on Cons
 * open a web page in the browser. It also routes taps on the LbCall label and clicks on the btCall
 * button to one call handler. When the page appears, it logs the screen name, plays the open
 * animation on the top page of the navigation stack, and shows a connection popup if the device is
 * offline. The call handler converts a fixed number, asks for the phone permission on Android,
 * dials through an IDialer service if one is registered, and logs a click event in every case.
 */
using System;
using System.Collections.Generic;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace CustomerApp.Views.Contact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Emergency : ContentPage
    {
        public class CustomPin : Pin
        {
            public string Id { get; set; }
            public string Url { get; set; }
        }

        public class CustomMap : Map
        {
            public List<CustomPin> CustomPins { get; set; }
        }

        IEventTracker eventTracker;
        /// <summary>
        /// Starts true so that, off Android where no check runs, dialing goes ahead without asking;
        /// on Android it holds the latest permission result.
        /// </summary>
        bool permisStatus = true;
        /// <summary>
        /// Blocks a second tap while the browser opens; it is reset straight after the call, so
        /// each later tap is accepted again.
        /// </summary>
        bool FlagClick = true;
        public Emergency()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Contact", this, true, false);
            eventTracker = DependencyService.Get<IEventTracker>();

            var img = new Image
            {
                Source = "emergency.jpg",
                HeightRequest = 30,
                WidthRequest = 30
            };
            ImageBanner.Source = ImageSource.FromFile("emergency.jpg");

            Cons.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {

                    if (FlagClick == true)
                    {
                        FlagClick = false;

                        Device.OpenUri(new Uri("https://www.pinewoodcare.example/everycare/special#medevac"));
                        FlagClick = true;

                    }

                })
            });
            var NoneLink = new TapGestureRecognizer();
            // A Label has no Clicked event, so a tap recognizer sends label taps to the same
            // handler as the button.
            NoneLink.Tapped += BtCall_Clicked;
            LbCall.GestureRecognizers.Add(NoneLink);
            btCall.Clicked += BtCall_Clicked;

        }
        void RefreshData()
        {

        }
        protected async override void OnAppearing()
        {
            eventTracker.SetScreenName("contract_us_emergency", null);
            base.OnAppearing();

            // Count - 1 picks the last entry of the navigation stack, the topmost page.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            bool check = publicClassApi.CheckConnect();
            if (!check)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());

            }


            else
            {
                RefreshData();

            }


        }
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // The count check keeps the Count - 1 index from becoming -1 on an empty stack.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
        async void BtCall_Clicked(object sender, EventArgs e)
        {

            // If ToNumber returns null, empty or whitespace, no call is attempted, but the
            // analytics event below still fires.
            string tel = PhonewordTranslator.ToNumber("025550100");
            if (!string.IsNullOrWhiteSpace(tel))
            {

                if (Device.RuntimePlatform == "Android")
                {
                    // Only Android asks at runtime here; a denial leaves permisStatus false until
                    // the next tap checks again.
                    permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                }
                if (permisStatus)
                {
                    IDialer dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }


            // Runs after the dial branch whether or not a call was placed.
            eventTracker.SendEvent("contract_us", Utility.SetFirebaseAnalyticParam("click-call_emergency", "contract_us_emergency"));
        }
    }
}
