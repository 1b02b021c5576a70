/*
 * Builds a page whose phone label starts a call and whose link label opens a web address, with
 * safe-area insets on iOS, a responsive main menu, and wider margins on tablets. Tapping the phone
 * label checks Phone permission on Android only, then hands the number to the platform dialer
 * service. Appearing and disappearing run open and close animations on the top page of the
 * navigation stack, and appearing shows an internet popup when there is no connection.
 */
using System;
using CustomerApp.Controller;
using CustomerApp.Model;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuggestionClaim : ContentPage
    {
        /// <summary>
        /// Starts true so non-Android platforms dial without a permission check; on Android each
        /// tap overwrites it with the check result.
        /// </summary>
        bool permisStatus = true;

        public SuggestionClaim()
        {
            
            InitializeComponent();

           this.On<iOS>().SetUseSafeArea(true);

          


            // The current menu model is passed in and replaced by the returned one.
            this.TabMenuModel = MainControl.SetResposiveMainMenu(this.TabMenuModel, this.Navigation, "SuggestionClaim", this, true, false, false);
            Responsive();


            var tgrCallPhone = new TapGestureRecognizer();
            tgrCallPhone.Tapped += BtnCallPhone_Clicked;
            LbPhone.GestureRecognizers.Add(tgrCallPhone);

            var tgrCallURL = new TapGestureRecognizer();
            tgrCallURL.Tapped += (s, e) => {
                // handle the tap
                Device.OpenUri(new Uri("https://www.lifeinsurer.example"));
            };

            LbURL.GestureRecognizers.Add(tgrCallURL);
        }

        async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            string tel = PhonewordTranslator.ToNumber("021234567");

            // The call goes ahead only when the translated number is not blank.
            if (!string.IsNullOrWhiteSpace(tel))
            {

                if (Device.RuntimePlatform == Device.Android)
                {
                    permisStatus = await PublicClass.CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                }
                if (permisStatus)
                {
                    var dialer = DependencyService.Get<IDialer>();
                    // With no platform dialer registered, the tap silently does nothing.
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }

        void RefreshData()
        {
        }

        void Responsive()
        {
            //  *** Tablet Landscape or Tablet Protrait ***
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Tablets get 35 on each side and 30 on top.
                StackMain.Margin = new Thickness(35, 30, 35, 0);
            }
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Once this page is pushed, the last stack entry is this page.
            await PublicClass.AnimationFunction.AnimationOpen(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1], this);

            if (!PublicClass.publicClassApi.CheckConnect())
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

            // Guards the Count - 1 index, which would be -1 on an empty stack.
            if (this.Navigation.NavigationStack.Count > 0)
                await PublicClass.AnimationFunction.AnimationClose(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1], this,false);
        }
    }
}
