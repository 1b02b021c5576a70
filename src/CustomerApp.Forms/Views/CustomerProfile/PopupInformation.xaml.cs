/*
 * Shows one of two information panels in a popup, picked by the constructor: the string-id
 * constructor and the parameterless one show the loan panel, and the bool constructor shows the
 * withdraw panel. The id and bool constructors also tighten margins on tablets and attach a tap to
 * a phone label that dials a fixed number. Closing pops the popup and the underlying page. The
 * "now" tap closes the popup and opens InsuranceTakeLoan. Flags skip taps that arrive while a
 * handler is still running.
 */
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInformation
    {
        /// <summary>
        /// Static, so it is shared by every instance: while one popup's handler runs, taps on any
        /// other instance are skipped too.
        /// </summary>
        private static bool FlagClick = true;
        private bool _flag_ewithdraw,
            tapped = true,
            permisStatus = true;
        /// <summary>
        /// Only the string constructor sets this, so popups built any other way take the branch
        /// with no id.
        /// </summary>
        private string _id;
        /// <summary>
        /// Unlike the other constructors, this adds no phone tap and no tablet layout changes.
        /// </summary>
        public PopupInformation()
        {
            InitializeComponent();
            Information_eloan.IsVisible = true;
            Information_ewithdraw.IsVisible = false;
        }

        public PopupInformation(string id)
        {
           //Constructor eloan
            InitializeComponent();
            _id = id;
            Information_eloan.IsVisible = true;
            Information_ewithdraw.IsVisible = false;
            if(Device.Idiom == TargetIdiom.Tablet) {
                Information_eloan.Margin = new Thickness(0, 20, 0, 0);
                StackWord.Margin = new Thickness(0, 0, 0, 0);
                StackNow.Margin = new Thickness(0, 0, 0, 0);
                BW_Now.WidthRequest = 25;
                GridPopup.Margin = new Thickness(15, 15, 15, 30);
            }
            var CalltapPhone = new TapGestureRecognizer();
            CalltapPhone.Tapped += BtnCallPhone_Clicked;
            LbcallPhone_Eloan.GestureRecognizers.Add(CalltapPhone);
        }

        public PopupInformation(bool flag_ewithdraw)
        {
            //Constructor ewithdraw
            InitializeComponent();
            _flag_ewithdraw = flag_ewithdraw;
            Information_eloan.IsVisible = false;
            Information_ewithdraw.IsVisible = true;
            if (Device.Idiom == TargetIdiom.Tablet) {
                GridPopup.Margin = new Thickness(15, 15, 15, 30);
            }
            var CalltapPhone = new TapGestureRecognizer();
            CalltapPhone.Tapped += BtnCallPhone_Clicked;
            LbcallPhone_Ewithdraw.GestureRecognizers.Add(CalltapPhone);
        }

        private async void Closed_Tapped(object sender, EventArgs e)
        {
            if (tapped)
            {
                tapped = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PopAsync(false);
                });
                PopupNavigation.Instance.PopAsync(true);
                tapped = true;
            }
        }

        private async void StackNow_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // With an id such as "12", the page gets 12; an id that is not numeric makes
                // int.Parse throw before the push.
                if (_id != null && _id != "")
                {
                    PopupNavigation.Instance.PopAsync(true);
                    await Navigation.PushAsync(new InsuranceTakeLoan(int.Parse(_id)), false);
                }
                else
                {
                    PopupNavigation.Instance.PopAsync(true);
                    await Navigation.PushAsync(new InsuranceTakeLoan(), false);
                }
                // Reached only after the push has been awaited, so taps during navigation are
                // skipped.
                FlagClick = true;
            }
        }

        private async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            var tel = PhonewordTranslator.ToNumber("025550100");
            // An empty or whitespace result skips dialing.
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On other platforms the field keeps its previous value, which starts as true.
                    permisStatus = await PublicClass.CheckAllowPermissions.CheckStatus(Permission.Phone);
                }
                if (permisStatus)
                {
                    IDialer dialer = DependencyService.Get<IDialer>();
                    // If no IDialer implementation is registered, the tap does nothing.
                    if (dialer != null) dialer.makeCall(tel);
                }
            }
        }
    }
}
