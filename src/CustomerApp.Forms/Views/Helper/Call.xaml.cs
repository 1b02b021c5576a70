/*
 * Shows one emergency contact's name and number and lets the user dial it. The constructor fills
 * the labels and, only when the item has a call number, stores the item as the call button's
 * binding context and wires the click handler, which reads it back from there. Tapping converts
 * the number to digits, checks phone permission on Android, then passes it to the platform dialer.
 */
using System;

using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Call : ContentPage
    {
        /// <summary>
        /// Starts true so platforms other than Android dial without a permission check; Android
        /// overwrites it on each tap.
        /// </summary>
        private bool permisStatus = true;
        public Call(Model.SubEmergencyCallModel item)
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Call", this, true, false,false);
            if (item != null)
            {
                if (item.EmergencyCallName != null)
                    LbNameCall.Text = item.EmergencyCallName;
                if (item.EmergencyCallNumber != null)
                    LbPhoneCall.Text = item.EmergencyCallNumber;
                if (item.PhoneCall != null)
                {
                    BtnCallPhone.BindingContext = item;
                    BtnCallPhone.Clicked += BtnCallPhone_Clicked;
                }
            }
            SetResponsive();
        }

        private void SetResponsive()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                MainGrid.Padding = new Thickness(50, 25, 50, 10);
                imageCall.HeightRequest = 20;
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Animates the page on top of the navigation stack, then shows a popup when no
            // connection is found.
            await PublicClass.AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if(!PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
        }
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Guards the Count - 1 index, which would throw on an empty stack.
            if (Navigation.NavigationStack.Count > 0)
                await PublicClass.AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
        private async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            // Disabled for the whole handler so repeat taps cannot start another call while the
            // permission check is awaited.
            BtnCallPhone.IsEnabled = false;
            Button btn = sender as Button;
            Model.SubEmergencyCallModel Data = btn.BindingContext as Model.SubEmergencyCallModel;
            // An empty or whitespace result skips dialing, but the button is still re-enabled
            // below.
            string tel = PhonewordTranslator.ToNumber(Data.PhoneCall);
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == "Android")
                {
                    permisStatus = await PublicClass.CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                }
                if (permisStatus)
                {

                    var dialer = DependencyService.Get<IDialer>();
                    // If no dialer service is registered, the tap silently does nothing.
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
            BtnCallPhone.IsEnabled = true;
        }
    }
}
