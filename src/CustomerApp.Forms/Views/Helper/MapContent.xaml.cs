/*
 * Builds a page that shows a map centred on the device's last known position, with one pin at that
 * spot, inside a stack layout that replaces the page content. The constructor reads the position
 * synchronously through GetCurrentLocation before it builds the map, so Latitude and Longitude are
 * set first. If there is no stored fix or the lookup throws, both stay 0 and the map centres on
 * 0,0. When the page appears, it plays an opening animation against the top page of the navigation
 * stack, then either shows a no-connection popup or calls RefreshData. When it disappears, it
 * plays the closing animation.
 */
using CustomerApp.PublicClass;
using PanCardView;
using PanCardView.Interfaces;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator;
using Xamarin.Forms.Maps;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapContent : ContentPage
    {
        public double Longitude = 0;
        public double Latitude = 0;
        public MapContent()
        {
            InitializeComponent();

            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;

            // Has to run before the map is built, because the span, region and pin copy Latitude
            // and Longitude here and do not follow later changes.
            GetCurrentLocation();

             var map = new Map(
                MapSpan.FromCenterAndRadius(
                    new Position(Latitude, Longitude), Distance.FromKilometers(1)))
            {
                IsShowingUser = true,
                HeightRequest = 100,
                WidthRequest = 960,
                VerticalOptions = LayoutOptions.FillAndExpand,
                
                HasZoomEnabled = false
            };
             // Narrows the view to 0.01 degrees on each axis around the position, replacing the 1
             // km radius span given to the constructor.
             map.MoveToRegion(new MapSpan(new Position(Latitude, Longitude), 0.01, 0.01));

            var pin = new Pin
            {
                Position = new Position(Latitude, Longitude),
                Label = "Test!",
            };
            map.Pins.Add(pin);
            StackLayout stackLayout = new StackLayout
            {
                Spacing = 0
            };
            stackLayout.Children.Add(map);
            // Replaces whatever content InitializeComponent loaded from XAML.
            Content = stackLayout;
        }

        private void RefreshData() 
        {
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if (CustomerApp.PublicClass.publicClassApi.CheckConnect() == false)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                RefreshData();
            }
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // Guards the index below, since an empty stack would give Count - 1 = -1.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }


        public void GetCurrentLocation()
        {
            
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;

                // Waits on the calling thread until the stored location resolves; a null result
                // means no fix is stored.
                var position = Task.Run(() => locator.GetLastKnownLocationAsync()).Result;
                if (position == null)
                {
                    Longitude = 0;
                    Latitude = 0;
                }
                else
                {
                    Longitude = Convert.ToDouble(position.Longitude);
                    Latitude = Convert.ToDouble(position.Latitude);
                }

            }
            catch (Exception)
            {
                // Any failure falls back to 0,0, the same as having no fix.
                Longitude = 0;
                Latitude = 0;
            }
        }
    }
}
