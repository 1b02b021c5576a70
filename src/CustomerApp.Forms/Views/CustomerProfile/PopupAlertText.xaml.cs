/*
 * Shows a popup alert with a heading, detail text and a submit caption, picks one of several
 * layouts from the XAML, and sizes the centre column differently on tablets and phones. Three
 * constructors pick the layout. A single detail string either selects one of two account-name
 * layouts by a marker value or fills the normal text layout. A string array fills up to three
 * lines of the normal layout, and a flag overload fills the privilege layout. Tapping close pops
 * the popup and, for certain header markers, the page beneath it. Helpers route to a login popup,
 * a PIN popup or a user page based on shared PublicClass values, and a shared tapped flag keeps
 * tap handlers from overlapping.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using FFImageLoading.Forms;
using SystemJson = System.Json;
using Newtonsoft.Json;
using System.Drawing.Imaging;
using RestSharp;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Linq;
using Plugin.Connectivity;
using static System.Net.Mime.MediaTypeNames;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAlertText : PopupPage
    {
        /// <summary>
        /// The header text is kept after construction because Closed_Tapped reads it again to
        /// decide whether the page beneath should also close.
        /// </summary>
        string _HeadAlert;
        string _DetailAlert;
        string _SubmitAlert;
        string[] _ArrayDetailAlert;
        string _AlertDetailAlert;
        bool _Flag_AlertPrivilege;

        /// <summary>
        /// Re-entry guard shared by Closed_Tapped and eService_Tapped: cleared while a handler runs
        /// and set back to true when it finishes.
        /// </summary>
        bool tapped = true;
        /// <summary>
        /// Only refreshed on Android; on other platforms it stays true, so the dialer is tried
        /// without a permission check.
        /// </summary>
        bool permisStatus = true;

        /// <summary>
        /// DetailAlert doubles as a selector. The two marker values show a fixed account-name
        /// layout in its phone or tablet variant, and any other value is shown as text in the
        /// normal layout. Each branch sets all six layout containers, so exactly one is visible.
        /// </summary>
        public PopupAlertText(string HeadAlert, string DetailAlert, string SubmitAlert)
        {
            InitializeComponent();

            _HeadAlert = HeadAlert;
            _DetailAlert = DetailAlert;
            _SubmitAlert = SubmitAlert;

            lbHeadAlert.Text = _HeadAlert;

            lbSubmitAlert.Text = _SubmitAlert;

            if (DetailAlert == "AlertAccountNameEloan")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    AlertNormal.IsVisible = false;
                    AlertPrivilege.IsVisible = false;
                    AlertAccountNameEloan_phone.IsVisible = false;
                    AlertAccountNameEloan_ipad.IsVisible = true;
                    AlertAccountNameEwithdraw_phone.IsVisible = false;
                    AlertAccountNameEwithdraw_ipad.IsVisible = false;
                }
                else
                {
                    AlertNormal.IsVisible = false;
                    AlertPrivilege.IsVisible = false;
                    AlertAccountNameEloan_phone.IsVisible = true;
                    AlertAccountNameEloan_ipad.IsVisible = false;
                    AlertAccountNameEwithdraw_phone.IsVisible = false;
                    AlertAccountNameEwithdraw_ipad.IsVisible = false;
                }
            }
            else if (DetailAlert == "AlertAccountNameEwithdraw")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    AlertNormal.IsVisible = false;
                    AlertPrivilege.IsVisible = false;
                    AlertAccountNameEloan_phone.IsVisible = false;
                    AlertAccountNameEloan_ipad.IsVisible = false;
                    AlertAccountNameEwithdraw_phone.IsVisible = false;
                    AlertAccountNameEwithdraw_ipad.IsVisible = true;
                }
                else
                {
                    AlertNormal.IsVisible = false;
                    AlertPrivilege.IsVisible = false;
                    AlertAccountNameEloan_phone.IsVisible = false;
                    AlertAccountNameEloan_ipad.IsVisible = false;
                    AlertAccountNameEwithdraw_phone.IsVisible = true;
                    AlertAccountNameEwithdraw_ipad.IsVisible = false;
                }

            }
            else
            {
                AlertNormal.IsVisible = true;
                AlertPrivilege.IsVisible = false;
                AlertAccountNameEloan_phone.IsVisible = false;
                AlertAccountNameEloan_ipad.IsVisible = false;
                AlertAccountNameEwithdraw_phone.IsVisible = false;
                AlertAccountNameEwithdraw_ipad.IsVisible = false;

                // Only the normal layout receives the detail string; the account-name layouts
                // carry their own content, so the marker text itself is never displayed.
                lbDetailAlertNormal1.Text = _DetailAlert;
            }




            // Star widths split the row in proportion: tablet 2:6:2 gives the centre column 60% of
            // the width, and phone 0.5:9:0.5 gives it 90%.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Width0.Width = new GridLength(2, GridUnitType.Star);
                Width1.Width = new GridLength(6, GridUnitType.Star);
                Width2.Width = new GridLength(2, GridUnitType.Star);
            }
            else
            {
                Width0.Width = new GridLength(0.5, GridUnitType.Star);
                Width1.Width = new GridLength(9, GridUnitType.Star);
                Width2.Width = new GridLength(0.5, GridUnitType.Star);
            }
        }
        /// <summary>
        /// Reads only even slots of the array: indexes 0 and 2 always, and index 4 when the header
        /// contains ALERT3Row. The array therefore needs at least 3 entries, or 5 in the three-line
        /// case, or the indexer throws. Null slots become empty text.
        /// </summary>
        public PopupAlertText(string HeadAlert, string[] ArrayDetailAlert, string SubmitAlert)
        {
            InitializeComponent();

            _HeadAlert = HeadAlert;
            _ArrayDetailAlert = ArrayDetailAlert;

            _SubmitAlert = SubmitAlert;

            AlertNormal.IsVisible = true;
            AlertPrivilege.IsVisible = false;
            AlertAccountNameEloan_phone.IsVisible = false;
            AlertAccountNameEloan_ipad.IsVisible = false;
            AlertAccountNameEwithdraw_phone.IsVisible = false;
            AlertAccountNameEwithdraw_ipad.IsVisible = false;

            // Marker headers are replaced by a fixed caption on screen, while the marker stays in
            // _HeadAlert so Closed_Tapped can still see it.
            lbHeadAlert.Text = _HeadAlert.Contains("ALERTRoot") || _HeadAlert.Contains("ALERTPin") || _HeadAlert.Contains("ALERT3Row") ? "คำเตือน" : _HeadAlert;
            lbDetailAlertNormal1.Text = _ArrayDetailAlert[0] == null ? "" : _ArrayDetailAlert[0];
            lbDetailAlertNormal2.Text = _ArrayDetailAlert[2] == null ? "" : _ArrayDetailAlert[2];
            if (_HeadAlert.Contains("ALERT3Row"))
            {
                lbDetailAlertNormal3.Text = _ArrayDetailAlert[4] == null ? "" : _ArrayDetailAlert[4];
            }
            else
            {
                lbDetailAlertNormal3.Text = "";
            }

            
            lbSubmitAlert.Text = _SubmitAlert;

            // Tablet 3:4:3 leaves the centre column 40% of the width, narrower than the 60% of the
            // single-string overload.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Width0.Width = new GridLength(3, GridUnitType.Star);
                Width1.Width = new GridLength(4, GridUnitType.Star);
                Width2.Width = new GridLength(3, GridUnitType.Star);
            }
            else
            {
                Width0.Width = new GridLength(0.5, GridUnitType.Star);
                Width1.Width = new GridLength(9, GridUnitType.Star);
                Width2.Width = new GridLength(0.5, GridUnitType.Star);
            }
        }
        /// <summary>
        /// Always shows the privilege layout with the detail string; the flag is only stored.
        /// </summary>
        public PopupAlertText(string HeadAlert, string DetailAlert, string SubmitAlert, bool Flag_AlertPrivilege)
        {
            InitializeComponent();

            _HeadAlert = HeadAlert;
            _DetailAlert = DetailAlert;
            _SubmitAlert = SubmitAlert;
            _Flag_AlertPrivilege = Flag_AlertPrivilege;

            lbHeadAlert.Text = _HeadAlert;
            lbDetailAlertPrivilege.Text =  _DetailAlert;

            lbSubmitAlert.Text = _SubmitAlert;

            AlertNormal.IsVisible = false;
            AlertPrivilege.IsVisible = true;
            AlertAccountNameEloan_phone.IsVisible = false;
            AlertAccountNameEloan_ipad.IsVisible = false;
            AlertAccountNameEwithdraw_phone.IsVisible = false;
            AlertAccountNameEwithdraw_ipad.IsVisible = false;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Width0.Width = new GridLength(3, GridUnitType.Star);
                Width1.Width = new GridLength(4, GridUnitType.Star);
                Width2.Width = new GridLength(3, GridUnitType.Star);
            }
            else
            {
                // Phone 1:8:1 gives the centre column 80% of the width.
                Width0.Width = new GridLength(1, GridUnitType.Star);
                Width1.Width = new GridLength(8, GridUnitType.Star);
                Width2.Width = new GridLength(1, GridUnitType.Star);
            }

        }

        /// <summary>
        /// When the header carries ALERTRoot or ALERTPin, the navigation page under the popup is
        /// also popped, without animation and on the main thread. The popup itself is popped
        /// whether or not the guard was set.
        /// </summary>
        async void Closed_Tapped(object sender, EventArgs e)
        {
            if (tapped == true)
            {
                tapped = false;
                if (_HeadAlert.Contains("ALERTRoot") || _HeadAlert.Contains("ALERTPin"))
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopAsync(false);

                    });
                }
            }

            PopupNavigation.Instance.PopAsync(true);
            tapped = true;
        }

        /// <summary>
        /// Returns true only when the user type is empty or C, a user id is present and no passcode
        /// verification is requested; in that case the current UTC ticks are stored as the login
        /// time. Every false result has already started navigation to the login popup, the PIN
        /// popup or the user page.
        /// </summary>
        public bool ShowNavigationLogin(INavigation Navigation)
        {
            PublicClass.ExFlag.MyProperty = "0";
            if (PublicClass.UserType.MyProperty == "" || PublicClass.UserType.MyProperty == "C")
            {
                if (PublicClass.UserId.MyProperty == "")
                {
                    GotoLogin(Navigation, "");
                    return false;
                }
                else
                {
                    if (Utilitys.Utility.CheckRequestPasscodeVerify())
                    {
                        GotoLoginPin(Navigation, "");
                        return false;
                    }
                    else
                    {
                        PublicClass.UserLoginTime.MyProperty = System.DateTime.UtcNow.Ticks.ToString();
                        return true;
                    }
                }
            }
            else
            {
                GotoUserIsP(Navigation);
                return false;
            }

        }
        /// <summary>
        /// Open popups, including this one, are asked to close before the login popup is pushed.
        /// Because CloseAllPopUp is async void, the push does not wait for them to finish.
        /// </summary>
        private async void GotoLogin(INavigation Navigation, string NamePage)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);

            LogIn.PopupLoginPage Nav = new LogIn.PopupLoginPage(0, NamePage);
            await Navigation.PushPopupAsync(Nav, true);

        }
        /// <summary>
        /// Replaces the top navigation page rather than pushing onto it: the new page is inserted
        /// beneath the current top and the top is popped, so Back does not return to it. With an
        /// empty stack nothing is shown.
        /// </summary>
        private async void GotoUserIsP(INavigation Navigation)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);

            LogIn.UserIsP Nav = new LogIn.UserIsP();

            if (Navigation.NavigationStack.Count > 0)
            {
                Page PageBeforeNav = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
                Navigation.InsertPageBefore(Nav, PageBeforeNav);
                await Navigation.PopAsync(false);
            }
        }

        /// <summary>
        /// Same sequence as GotoLogin, but pushes the PIN popup instead.
        /// </summary>
        private async void GotoLoginPin(INavigation Navigation, string NamePage)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);

            LogIn.PopupLoginPin Nav = new LogIn.PopupLoginPin(0, NamePage);
            await Navigation.PushPopupAsync(Nav, true);
        }

        /// <summary>
        /// Static and async void, so callers cannot await it; the Navigation argument is not used.
        /// </summary>
        public static async void CloseAllPopUp(INavigation Navigation)
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }
        /// <summary>
        /// The guard blocks repeated taps while the e-service login flow is awaited.
        /// </summary>
        async void eService_Tapped(object sender, EventArgs e)
        {
            if (tapped == true)
            {
                tapped = false;
                PublicClass.FunctionLogin function = new PublicClass.FunctionLogin();

                await function.ShowNavigationLoginAsync(this.Navigation, "EService");

                tapped = true;
            }

        }
        /// <summary>
        /// Converts the number text to digits and dials only when the result is non-blank and, on
        /// Android, the phone permission check passes.
        /// </summary>
        private async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            var tel = PhonewordTranslator.ToNumber("020000000");

            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == global::Xamarin.Forms.Device.Android)
                {
                    permisStatus = await PublicClass.CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                }

                if (permisStatus)
                {
                    // DependencyService returns null when no platform registers an IDialer, and in
                    // that case the tap does nothing.
                    var dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }
    }
}
