/*
 * Shows a contact page with a street map holding one pin, and lets the user phone a fixed number
 * from a button or a tappable label. The constructor builds the grid, puts the map in its first
 * cell and wires both call handlers. The handlers share the permisStatus flag: on Android it is
 * refreshed from the phone-permission check before each call, and on other platforms it keeps its
 * initial true. Calls go through the platform IDialer, and taps send an analytics event. On
 * appearing, the page runs an opening animation and shows a popup when there is no connection.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Utilitys;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.Permissions.Abstractions;
using CustomerApp.PublicClass;

namespace CustomerApp.Views.Contact
{
    public partial class Contact : ContentPage
    {

        /// <summary>
        /// Resolved once in the constructor; both call handlers and OnAppearing use it without a
        /// null check.
        /// </summary>
        IEventTracker eventTracker;

        public class CustomMap:Map
        {
            public List<CustomPin> CustomPins { get; set; }
        }

        /// <summary>
        /// Extends the base pin with Id and Url; here they are only assigned on the single pin.
        /// </summary>
        public class CustomPin:Pin
        {
            public string Id { get; set; }

            public string Url { get; set; }
        }

        /// <summary>
        /// Starts true so that platforms other than Android can call without a permission check; on
        /// Android each tap overwrites it with the latest check result.
        /// </summary>
        bool permisStatus = true;

        public Contact()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Contact", this, true, false, true);
            eventTracker = DependencyService.Get<IEventTracker>();

            // Both branches add one star-width column and one fixed-height row; only the map
            // height differs: 300 on tablets, 175 otherwise.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(300) });
            }
            else
            {
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(175) });
            }

            var mapBuilong = new Map()
            {
                MapType = MapType.Street,
            };
            CustomPin headOfficePin = new CustomPin
            {
                Type = PinType.Place,
                Position = new Position(13.8312558, 100.523792),
                Label = "Example Assurance Public Co., Ltd.",
                Address = "99 Example Road, Sample Subdistrict, Sample District, Sample City 00000",
                Id = "Xamarin",
                Url = "http://xamarin.com/about/"
            };
            mapBuilong.Pins.Add(headOfficePin);

            mapBuilong.MapType = MapType.Street;
            // Centers on the same position as the pin with a one-mile radius, so the pin opens in
            // the middle of the visible area.
            mapBuilong.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(13.8312558, 100.523792), Distance.FromMiles(1)));

            // Column 0, row 0 is the single cell created by the definitions above.
            mainGrid.Children.Add(mapBuilong, 0, 0);
            btCall.Clicked += BtCall_Clicked;
            LbCall.GestureRecognizers.Add(new TapGestureRecognizer
            {

                Command = new Command(async () =>{
                    if (Device.RuntimePlatform == "Android")
                    {
                        permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                    }

                    if (permisStatus == true){
                        string tel = PhonewordTranslator.ToNumber("020000000");
                        if (!string.IsNullOrWhiteSpace(tel))
                        {
                            IDialer dialer = DependencyService.Get<IDialer>();
                            // DependencyService returns null when no platform implementation is
                            // registered, in which case the tap does nothing.
                            if (dialer != null)
                                dialer.makeCall(tel);
                        }
                    }
                    // Sent on every tap, even when the permission is refused or the number is
                    // empty, unlike the button handler.
                    eventTracker.SendEvent("contract_us", Utility.SetFirebaseAnalyticParam("click-call_center", "contract_us_call", null, null, null, null, null, null));
                })
            }); ;

        }
        /// <summary>
        /// Called only when a connection is present; it currently has no body.
        /// </summary>
        void RefreshData()
        {
        }

        protected override async void OnAppearing()
        {
            eventTracker.SetScreenName("contract_us_call", null);
            base.OnAppearing();
            // Indexes the top of the navigation stack without checking that it is non-empty,
            // unlike OnDisappearing.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1],this);
            if ((publicClassApi.CheckConnect() != true))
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

            // Guards the index so that an empty stack does not throw while the page is leaving.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this,false);
        }
        private async void BtCall_Clicked(object sender, EventArgs e)
        {
            string tel = PhonewordTranslator.ToNumber("020000000");
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == "Android")
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }

                if (permisStatus == true)
                {
                    IDialer dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
                // Inside the number check, so no event is sent when the translated number is
                // empty.
                eventTracker.SendEvent("contract_us", Utility.SetFirebaseAnalyticParam("click-call_center", "contract_us_call", null, null, null, null, null, null));
            }
        }

      
    }
}
