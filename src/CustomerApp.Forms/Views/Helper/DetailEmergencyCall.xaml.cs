/*
 * Shows an emergency-call page whose name label, when tapped, dials a fixed number through a
 * platform dialer service. On Android the phone permission is checked first, and the result is
 * stored in a field that gates the call. Appearing plays an opening animation, then pushes a
 * no-internet popup when no connection is detected.
 */
using System;
using CustomerApp.PublicClass;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailEmergencyCall
    {

        /// <summary>
        /// Starts true, so platforms that skip the permission check can still call; on Android it
        /// is overwritten before each call.
        /// </summary>
        private bool permisStatus = true;

        public DetailEmergencyCall()
        {
            InitializeComponent();
        }

        public DetailEmergencyCall(object data)
        {
            InitializeComponent();
            // Only this constructor wires the tap, so the parameterless one leaves the label
            // without a call action.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => OnCall("0900000000");
            CallName.GestureRecognizers.Add(tapGestureRecognizer);
        }



        private async void OnCall(string number)
        {
            var tel = PhonewordTranslator.ToNumber(number);
            // An empty or whitespace translation means nothing is dialed.
            if (!string.IsNullOrWhiteSpace(tel))
            {

                if (Device.RuntimePlatform == "Android")
                {
                    this.permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }

                if (this.permisStatus)
                {
                    IDialer dialer = DependencyService.Get<IDialer>();

                    // Without a registered dialer, the tap does nothing.
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }

        }

        private void RefreshData()
        {
        }

        protected override async void OnAppearing()
        {



            base.OnAppearing();
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            if (publicClassApi.CheckConnect() == false)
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

            // This guard keeps the Count - 1 index valid when the stack is empty.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
    }
}
