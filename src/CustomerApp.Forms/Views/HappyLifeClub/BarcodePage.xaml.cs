/*
 * Shows the signed-in member's number, name and barcode, fetched from the Happy Life Club service
 * each time the page appears. OnAppearing checks connectivity and login, then calls RefreshData.
 * RefreshData posts the user id, fills the labels, and turns the barcode into a Code 128 string
 * via EncodeToCode128 and checkSum128. If the account has no member number, the user can go back
 * or phone to sign up. LbId's text and FlagCall together decide whether a later appearance reloads
 * the data.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.Connectivity;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Net.Http;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using ZXing.Mobile;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodePage : ContentPage
    {
        List<BarcodeModel> DataBarcode;

        /// <summary>
        /// Starts true and only the Android branch updates it, so on other platforms the call is
        /// placed without a permission check.
        /// </summary>
        bool permisStatus = true;
        /// <summary>
        /// Set when the user picks the call option, so the next appearance, returning from the
        /// dialer, skips reloading once instead of showing the same alert again.
        /// </summary>
        bool FlagCall = false;
        public BarcodePage()
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "สแกนบาร์โค้ด", this, true,false,false);


            Responsive();
        }

        void Responsive()
        {
            // Only tablets get this layout change; phones keep the XAML values.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                GridMain.Rotation = 0;
                GridMain.VerticalOptions = LayoutOptions.Start;
                GridMain.Margin = new Thickness(0, 120, 0, 0);
                GridMain.RowSpacing = 20;
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (publicClassApi.CheckConnect() == false)
            {
                await this.Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                var function = new FunctionLogin();
                // Data is loaded only when ShowNavigationLogin returns true.
                if (function.ShowNavigationLogin(this.Navigation))
                    RefreshData();
            }
        }

        async void RefreshData()
        {
            // An empty LbId means nothing has been loaded yet. Any other text, including "-", goes
            // to the else branch below.
            if (LbId.Text == "")
            {
                try
                {
                    await PopupExtension.ShowLoading();
                    var paramUserId = new
                    {
                        USER_ID= UserId.MyProperty
                    };
                    string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetBarcodeDetail/", paramUserId);
                    JObject jsonDoc = JObject.Parse(jsonDocs);

                    if (jsonDoc != null)
                    {
                        // The status is compared as the string "True", so a missing or differently
                        // cased value is treated as failure with no message.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            // output is converted to a string and parsed again, so it may arrive
                            // either as a nested object or as a JSON-encoded string.
                            JToken resource = JToken.Parse(jsonDoc["output"].ToString());

                            if (resource != null)
                            {
                                if (resource["MEMBER_NO"].ToString() != "")
                                {
                                    LbId.Text = resource["MEMBER_NO"].ToString() != "" ? "รหัสสมาชิก : " + resource["MEMBER_NO"].ToString() : "-";
                                    var Code = resource["BARCODE"].ToString();
                                    LbBarcode.Text = Code != "" ? EncodeToCode128(Code, 'B') : "-";
                                    LbFullName.Text = resource["CUSTOMER_NAME"].ToString() != "" ? resource["CUSTOMER_NAME"].ToString() : "-";
                                }
                                else
                                {
                                    LbId.Text = "-";
                                    // DisplayAlert returns true for the first (accept) button,
                                    // which pops this page. The second button starts the call
                                    // path.
                                    var result = await DisplayAlert("แจ้งเตือน", "สมัครสมาชิก Happy Life Club ผ่าน Call Center", "ย้อนกลับ", "สมัครสมาชิก");
                                    if (result == true)
                                    {
                                        await Navigation.PopAsync(false);
                                    }
                                    else
                                    {
                                        FlagCall = true;
                                        var tel = PhonewordTranslator.ToNumber("02-555-0100");
                                        if (!string.IsNullOrWhiteSpace(tel))
                                        {
                                            if (Device.RuntimePlatform == Device.Android)
                                            {
                                                permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                                            }
                                            if (permisStatus)
                                            {

                                                // DependencyService returns null when no platform
                                                // implementation of IDialer is registered, so the
                                                // call is skipped rather than throwing.
                                                IDialer dialer = Xamarin.Forms.DependencyService.Get<IDialer>(DependencyFetchTarget.GlobalInstance);
                                                if (dialer != null)
                                                    dialer.makeCall(tel);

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
                    // Runs after success, early exit or exception, so the loading popup never
                    // stays open.
                    await PopupExtension.HideLoading();
                }
            }
            else
            {
                // Clearing LbId and calling RefreshData again re-enters the fetch branch, so every
                // later appearance reloads the data.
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

        /// <summary>
        /// Computes the Code 128 check character. Each character's value is its code minus 32,
        /// weighted by its 1-based position and added to the start value, then reduced mod 103. For
        /// "A" with start 104: 104 + 1×33 = 137, 137 % 103 = 34, and 34 is below 95, so the result
        /// is (char)66, 'B'.
        /// </summary>
        private static char checkSum128(string data, int startcode)
        {
            int sum = startcode;
            for (int i = 0; i < data.Length; i++)
            {
                sum += (i + 1) * ((byte)data[i] - 32);

            }
            int val = sum % 103;
            // Values 0–94 map to codes 32–126. Values 95–102 map to codes 195–202, which skips the
            // range that cannot be shown as normal characters.
            char res = (char)(val < 95 ? val + 32 : val + 100);
            return res;

        }

        private string EncodeToCode128(string text, char CodeABC)
        {
            char START;
            switch (CodeABC)
            {
                case 'A': START = 'Ë'; break;
                case 'C': START = 'Í'; break;
                default: START = 'Ì'; break;
            }
            char END = 'Î';
            // The start value is the start glyph's code minus 100, the inverse of the +100 mapping
            // in checkSum128. For example, (byte)'Ì' is 204, giving 104.
            char checkSumCharacter = checkSum128(text, (byte)START - (byte)100);

            // The returned string is the start glyph, the raw text, the check glyph and the stop
            // glyph. It shows as bars only in a label that uses a matching barcode font.
            return START + text + checkSumCharacter + END;

        }
    }
}
