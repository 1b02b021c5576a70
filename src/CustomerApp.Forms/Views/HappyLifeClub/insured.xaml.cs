/*
 * Shows the signed-in customer's club membership card: name, member number and a Code 128 barcode
 * string fetched from the happy service API. OnAppearing first checks connectivity, then runs
 * ShowNavigationLogin, and only calls RefreshData when the user is already cleared. Otherwise it
 * opens a login or PIN popup, or swaps in UserIsP. A PIN popup's Disappearing handler repeats the
 * check and loads the data. Screen brightness is raised to full while the page is visible and set
 * back to the value captured in the constructor when it disappears. FlagCall carries state across
 * appearances so that returning from a phone call does not trigger a reload.
 */
using Newtonsoft.Json.Linq;
using System;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Plugin.Share;

using CustomerApp.Model;
using CustomerApp.Controller;
using CustomerApp.Views.LogIn;
using CustomerApp.Controls;

namespace CustomerApp.Views.HappyLifeClub
{
    public partial class insured : ContentPage
    {
        /// <summary>
        /// Set when the user chooses to call instead of going back. The next RefreshData run with a
        /// non-empty LbId clears it without refetching, so coming back from the dialer keeps the
        /// "-" card as it is.
        /// </summary>
        bool FlagCall = false;
        /// <summary>
        /// Starts true and is only re-evaluated on Android, so on other platforms the dial step
        /// runs without a permission check.
        /// </summary>
        bool permisStatus = true;

        /// <summary>
        /// Captured once in the constructor. Every OnDisappearing restores this same value, not the
        /// brightness that was in effect at the last OnAppearing.
        /// </summary>
        private readonly float currentBrightness;
        private IBrightnessService brightnessService = null;

        public insured()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "insured", this, true);


            brightnessService = DependencyService.Get<IBrightnessService>();
            currentBrightness = brightnessService.GetCurrentBrightness();


            // Tablet-only overrides of the XAML sizes. The two platform branches differ only in
            // font size, 24 on Android and 26 on iOS.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                ImageHappyLifeCard.WidthRequest = 500;
                ImageHappyLifeCard.HeightRequest = 300;

                LabelHappyLifeCard.Padding = new Thickness(50, 20, 50, 20);

                LbMemName.FontSize = 24;
                LbMemID.FontSize = 24;
                LbFullName.FontSize = 24;
                LbId.FontSize = 24;               

            }


            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                ImageHappyLifeCard.WidthRequest = 500;
                ImageHappyLifeCard.HeightRequest = 300;

                LabelHappyLifeCard.Padding = new Thickness(50, 20, 50, 20);

                LbMemName.FontSize = 26;
                LbMemID.FontSize = 26;
                LbFullName.FontSize = 26;
                LbId.FontSize = 26;           

            }



        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // When offline, the connectivity popup is shown and neither the login check nor the
            // data load runs. Brightness is still raised below.
            if (publicClassApi.CheckConnect() == false)
            {

                PopUpInternetPage Nav = new PopUpInternetPage();
                await Navigation.PushPopupAsync(Nav);

            }
            else
            {

                if (ShowNavigationLogin(Navigation) == true)
                {
                    RefreshData();
                }

            }

            // Runs on every appearance, whatever the outcome of the connectivity and login checks.
            brightnessService.SetBrightness(1);


        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            brightnessService.SetBrightness(currentBrightness);

        }

        private async void RefreshData()
        {
            // An empty LbId means no card has been loaded yet. After a load it holds either the
            // member text or "-", which sends later visits to the else branch.
            if (LbId.Text == "")
            {
                try
                {
                    await PopupExtension.ShowLoading();
                    {
                        var paramUserId = new
                        {
                            userid = UserId.MyProperty,
                        };

                        // Posts the current UserId to the barcode detail endpoint. Any failure in
                        // the call or in parsing lands in the catch, which shows the exception
                        // message. The finally block hides the loading popup either way.
                        string jsonDocs = await publicClassApi.PostDataApiAsync2
                        (publicClassApi.UrlApiHappyService, "lornevia/GetBarcodeDetail/", paramUserId);
                        JObject jsonDoc = JObject.Parse(jsonDocs); if (jsonDoc != null)
                        {
                            string QueryStatus = jsonDoc["status"].ToString();
                            // Compares the status token's string form with "True". Any other
                            // status leaves all labels untouched and shows nothing.
                            if (QueryStatus == "True")
                            {
                                JToken resource = JToken.Parse(jsonDoc["output"].ToString()); if (resource != null)
                                {
                                    // An empty MEMBER_NO is treated as "not a club member" and
                                    // goes to the sign-up prompt. Because this test already
                                    // passed, the "-" fallbacks for MEMBER_NO on the following
                                    // lines cannot be reached.
                                    if (resource["MEMBER_NO"].ToString() != "")
                                    {
                                        LbId.Text = resource["MEMBER_NO"].ToString() != "" ? "รหัสสมาชิก : " + resource["MEMBER_NO"].ToString() : "-";
                                        string Code = resource["BARCODE"].ToString();
                                        // An empty BARCODE shows "-"; otherwise the label gets the
                                        // encoded string with start, checksum and stop characters
                                        // added.
                                        LbBarcode.Text = Code != "" ? EncodeToCode128(Code, 'B') : "-"; LbFullName.Text = resource["CUSTOMER_NAME"].ToString() != "" ? resource["CUSTOMER_NAME"].ToString() : "-";
                                        LbMemName.Text = resource["CUSTOMER_NAME"].ToString() != "" ? resource["CUSTOMER_NAME"].ToString() : "-";
                                        LbMemID.Text = resource["MEMBER_NO"].ToString() != "" ? "รหัสสมาชิกคลับ " + resource["MEMBER_NO"].ToString() : "-";
                                    }
                                    else
                                    {
                                        LbId.Text = "-";
                                        var result = await DisplayAlert("แจ้งเตือน", "สมัครสมาชิก Happy Life Club ผ่าน Call Center", "ย้อนกลับ", "สมัครสมาชิก");
                                        // DisplayAlert returns true for the first (accept) button.
                                        // That button leaves the page without animation, and the
                                        // other one starts the call flow.
                                        if (result == true)
                                        {
                                            await Navigation.PopAsync(false);
                                        }
                                        else
                                        {
                                            // Set before dialling so that the OnAppearing that
                                            // follows the call does not reload the card.
                                            FlagCall = true;

                                            string tel = PhonewordTranslator.ToNumber("02-000-0000");
                                            if (!string.IsNullOrWhiteSpace(tel))
                                            {

                                                if (Device.RuntimePlatform == Device.Android)
                                                {
                                                    // On Android, dialling only proceeds if the phone
                                                    // permission check returns true.
                                                    permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                                                }

                                                if (permisStatus == true)
                                                {
                                                    IDialer dialer = DependencyService.Get<IDialer>();
                                                    if (dialer != null)
                                                    {
                                                        dialer.makeCall(tel);
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                }
                finally
                {
                    await PopupExtension.HideLoading();
                }
            }
            else
            {
                // With a loaded card and no pending call, the label is cleared and RefreshData
                // runs again, so each return to the page fetches fresh data.
                if (FlagCall == false)
                {
                    LbId.Text = "";
                    RefreshData();

                }
                else
                {
                    FlagCall = false;
                }
            }
        }
        //การเข้ารหัส Barcode
        string EncodeToCode128(string text, char CodeABC)
        {
            char StartCode;
            if (CodeABC == 'A') //Encode - ASCII Control Characters
            {
                StartCode = 'Ë';
            }
            else if (CodeABC == 'C') //Encode - for numbers
            {
                StartCode = 'Í';
            }
            else //Encode - General
            {
                StartCode = 'Ì';
            }
            char EndCode = 'Î';
            // The start character's code minus 100 is the start value that seeds the checksum. For
            // the default B set, 'Ì' is 204, giving 104.
            char checkSum = checkSum128(text, (byte)StartCode - 100);
            return StartCode + text + checkSum + EndCode;
        }

        //ตรวจสอบค่า checksum
        static char checkSum128(string data, int startcode)
        {
            // Weighted sum. Each character contributes its position (1-based) times its code minus
            // 32. For example, "AB" with start 104 gives 104 + 1×33 + 2×34 = 205.
            int checksum = startcode;
            for (int i = 0; i < data.Length; i++)
            {
                checksum += (i + 1) * ((byte)(data[i]) - 32);
            }
            // Continuing the example, 205 % 103 = 102.
            int value = checksum % 103;
            // Values 0–94 map to code + 32 and 95–102 to code + 100. So 102 becomes character 202,
            // and 10 would become character 42.
            return (char)(value < 95 ? value + 32 : value + 100);
        }

        public bool ShowNavigationLogin(INavigation Navigation)
        {
            // ExFlag is reset to "0" on every check, before any branch is taken.
            ExFlag.MyProperty = "0";
            // Only an empty UserType or "C" can reach the data. Any other user type is redirected
            // to UserIsP.
            if (UserType.MyProperty == "" || UserType.MyProperty == "C")
            {
                if (UserId.MyProperty == "")
                {
                    GotoLogin(Navigation, "");
                    return false;
                }
                else
                {

                    // A signed-in user who must re-verify gets the PIN popup. The data then loads
                    // from that popup's Disappearing handler, not from OnAppearing.
                    if (Utility.CheckRequestPasscodeVerify() == true)
                    {
                        GotoLoginPin(Navigation, "");
                        return false;
                    }
                    else
                    {
                        // Records the successful check as UtcNow ticks in string form.
                        UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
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

        private async void GotoLogin(INavigation Navigation, string NamePage)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);

            PopupLoginPage Nav = new PopupLoginPage(0, NamePage);
            await Navigation.PushPopupAsync(Nav);
        }

        private async void GotoLoginPin(INavigation Navigation, string NamePage)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);
            PopupLoginPin Nav = new PopupLoginPin(0, NamePage);
            // When the PIN popup closes, Nav_Disappearing re-runs the check without opening any
            // popups. It loads the card only if the user is now cleared.
            Nav.Disappearing += Nav_Disappearing;
            await Navigation.PushPopupAsync(Nav);
        }

        private void Nav_Disappearing(object sender, EventArgs e)
        {
            if (ShowNavigationLogin_FLAG())
            {
                RefreshData();
            }
        }

        /// <summary>
        /// Same rules as ShowNavigationLogin, including resetting ExFlag and stamping UserLoginTime
        /// on success, but every failure path just returns false. This keeps a dismissed PIN popup
        /// from reopening itself.
        /// </summary>
        public bool ShowNavigationLogin_FLAG()
        {
            ExFlag.MyProperty = "0";
            if (UserType.MyProperty == "" || UserType.MyProperty == "C")
            {
                if (UserId.MyProperty == "")
                {
                    return false;
                }
                else
                {

                    if (Utility.CheckRequestPasscodeVerify() == true)
                    {
                        return false;
                    }
                    else
                    {
                        UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                        return true;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        private async void GotoUserIsP(INavigation Navigation)
        {

            if (PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);
            UserIsP Nav = new UserIsP();

            if (Navigation.NavigationStack.Count > 0)
            {
                var PageBeforeNav = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
                // Puts UserIsP underneath the current top page and then pops the top page without
                // animation, so UserIsP takes its place. With an empty stack, nothing is pushed.
                Navigation.InsertPageBefore(Nav, PageBeforeNav);
                await Navigation.PopAsync(false);

            }

        }
        public static async void CloseAllPopUp(INavigation Navigation)
        {
            // Pops every Rg popup with animation. Callers use it before pushing a new login popup
            // or page.
            await PopupNavigation.Instance.PopAllAsync(true);
        }

    }
}
