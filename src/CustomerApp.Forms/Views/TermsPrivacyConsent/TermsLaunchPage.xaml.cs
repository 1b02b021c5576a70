/*
 * Shows a consent document received from a consent service in a web view and records the user's
 * acceptance. OnAppearing decodes the document's bytes as UTF-8 HTML, injects an action button and
 * font styling sized by platform, and registers a callback so the page script can reach
 * ExecuteActionFromJavascript. That callback, like the native Accept_Clicked handler, guards on
 * FlagClick, checks connectivity, then calls SubmitConsentAsync, which posts the consent and sets
 * consentSubmitted on success. When consent was submitted or the loaded data already carried a
 * ConsentStatus, the app's main page is replaced with the landing page.
 */
using System;
using System.Threading.Tasks;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp.Utilitys.Extensions;

namespace CustomerApp.Views.TermsPrivacyConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsLaunchPage : ContentPage
    {
        /// <summary>
        /// Copied from data in OnAppearing; SubmitConsentAsync sends it as the consent being
        /// accepted.
        /// </summary>
        string consentCode;
        /// <summary>
        /// Reset to false at the start of each SubmitConsentAsync and set true only when the
        /// service returns an output without an error message; both click handlers read it to
        /// decide whether to leave this page.
        /// </summary>
        bool consentSubmitted;
        /// <summary>
        /// OnAppearing dereferences data.DataFile.FileData, so the page needs a model whose
        /// DataFile carries file bytes before it appears.
        /// </summary>
        private ConsentServiceResponseModel data = new ConsentServiceResponseModel();

        public TermsLaunchPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }
        public TermsLaunchPage(ConsentServiceResponseModel _data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            data = _data;
        }

        #region FlagClick
        /// <summary>
        /// Cleared while a submission is in progress and restored afterwards, so repeated taps from
        /// the web button or the native button during the awaited call are ignored rather than
        /// posting the consent twice.
        /// </summary>
        bool FlagClick = true;
        #endregion

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            consentCode = data.ConsentCode;
            bannerImg.Source = data.DataFile?.ImageSrc;

            // Registers the handler that the page's script bridge invokes with three string
            // arguments, which are passed through to ExecuteActionFromJavascript.
            WebTestHtml.RegisterAction((param1, p2, p3) =>
            {
                ExecuteActionFromJavascript(param1, p2, p3);
            });
            // Decodes the whole byte array as UTF-8. The replacements below only take effect if
            // the document contains the literal tags '</body>', '<body>' and '</style>' exactly as
            // written; otherwise the HTML passes through unchanged.
            string HTML = System.Text.Encoding.UTF8.GetString(data.DataFile.FileData, 0, data.DataFile.FileData.Length); ;
            // iPhone gets larger dimensions: a 150px-high button with font size 50 and a body font
            // size of 40, versus a 60px button with font size 20 elsewhere. In each branch a null
            // ConsentStatus picks the first button label and a non-null one picks the second.
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                if(data.ConsentStatus == null)
                {
                    HTML = HTML.Replace("</body>", "    <div style='text-align: center;vertical-align: middle;'>\r\n" +
                           "                                                               <button  " +
                           "onclick=\"Web_To_XamarinFormsAction('TLP')\" " +
                           " style='background-color: #0057a8;" +
                           "height: 150px;line-height: 60px; " +
                           "width: 100%;color: white;border: 0px;" +
                           " font-family: dbozonex; " +
                           "font-size: 50;'>ยินยอม</button>\r\n" +
                           "                                                        </div>\r\n                                                    </body>");
                }
                else
                {
                    HTML = HTML.Replace("</body>", "    <div style='text-align: center;vertical-align: middle;'>\r\n" +
                      "                                                               <button  " +
                      "onclick=\"Web_To_XamarinFormsAction('TLP')\" " +
                      " style='background-color: #0057a8;" +
                      "height: 150px;line-height: 60px; " +
                      "width: 100%;color: white;border: 0px;" +
                      " font-family: dbozonex; " +
                      "font-size: 50;'>ปิด</button>\r\n" +
                      "                                                        </div>\r\n                                                    </body>");
                }
                // Replaces only a bare body tag to remove padding and margin and apply the
                // dbozonex font; a body tag that already has attributes would not match.
                HTML = HTML.Replace("<body>", "<body style='padding: 0px; margin: 0px; font-family: dbozonex;  font-size: 40; '>");
                // Adds the dbozonex font face, loaded from fonts/dbozonex.ttf, inside the
                // document's existing style block.
                HTML = HTML.Replace("</style>", "    @font-face {font-family: dbozonex;src: url('fonts/dbozonex.ttf')}</style>");
            }
            else
            {
                if (data.ConsentStatus == null)
                {
                    HTML = HTML.Replace("</body>", "    <div style='text-align: center;vertical-align: middle;'>\r\n" +
                           "                                                               <button  " +
                           "onclick=\"Web_To_XamarinFormsAction('TLP')\" " +
                           " style='background-color: #0057a8;" +
                           "height: 60px;line-height: 60px; " +
                           "width: 100%;color: white;border: 0px;" +
                           " font-family: dbozonex; " +
                           "font-size: 20;'>ยินยอม</button>\r\n" +
                           "                                                        </div>\r\n                                                    </body>");
                }
                else
                {
                    HTML = HTML.Replace("</body>", "    <div style='text-align: center;vertical-align: middle;'>\r\n" +
                        "                                                               <button  " +
                        "onclick=\"Web_To_XamarinFormsAction('TLP')\" " +
                        " style='background-color: #0057a8;" +
                        "height: 60px;line-height: 60px; " +
                        "width: 100%;color: white;border: 0px;" +
                        " font-family: dbozonex; " +
                        "font-size: 20;'>ปิด</button>\r\n" +
                        "                                                        </div>\r\n                                                    </body>");
                }
                HTML = HTML.Replace("<body>", "<body style='padding: 0px; margin: 0px; font-family: dbozonex '>");
                HTML = HTML.Replace("</style>", "    @font-face {font-family: dbozonex;src: url('fonts/dbozonex.ttf')}</style>");
            }


            // The source is assigned last, so the web view loads the fully rewritten HTML.
            WebTestHtml.Source = new HtmlWebViewSource
            {
                Html = HTML
            };
        }

        /// <summary>
        /// Declared async void so the synchronous registered callback can invoke it; it runs the
        /// same accept flow as the native button.
        /// </summary>
        private async void ExecuteActionFromJavascript(string param1, string p2, string p3)
        {
            await Accept_Clicked_WebView();
        }

        private async Task Accept_Clicked_WebView()
        {
            if(FlagClick)
            {
                FlagClick = false;
                if (publicClassApi.CheckConnect())
                {
                    await SubmitConsentAsync();
                    // A non-null ConsentStatus means consent was given earlier, so the page
                    // navigates even if this submission failed. With a null status, only a
                    // successful submission leaves the page.
                    if (consentSubmitted || data.ConsentStatus != null)
                        Application.Current.MainPage = new Controls.CustomNavigationPage(new LandingPage());
                }
                else
                {
                    // Without a connection nothing is posted and the page stays, showing the
                    // no-internet popup.
                    await PopupExtension.PushPopup(new PopUpInternetPage());
                }
                // Restored after navigation or the popup so the user can retry after a failure.
                FlagClick = true;
            }
        }

        /// <summary>
        /// Native button handler that follows the same steps as Accept_Clicked_WebView.
        /// </summary>
        private async void Accept_Clicked(object sender, EventArgs e)
        {
            if(FlagClick)
            {
                FlagClick = false;
                if (publicClassApi.CheckConnect())
                {
                    await SubmitConsentAsync();
                    if (consentSubmitted || data.ConsentStatus != null)
                        Application.Current.MainPage = new Controls.CustomNavigationPage(new LandingPage());
                }
                else
                {
                    await PopupExtension.PushPopup(new PopUpInternetPage());
                }
                FlagClick = true;
            }
        }

        private async Task SubmitConsentAsync()
        {
            consentSubmitted = false;
            try
            {
                ConsentServiceRequestModel param = new ConsentServiceRequestModel();
                var methodPath = "";
                // A user with a stored id is identified by NameId. Otherwise the request uses the
                // device id as AuthId plus a SiteCode. The inline ternaries repeat the outer test,
                // so within their branches NameId is the user id and AuthId is the device id.
                if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
                    param = new ConsentServiceRequestModel
                    {
                        ConsentCode = consentCode,
                        AppCode = "HAPPY_LIFE",
                        NameId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null,
                        SentFlag = true
                    };
                else
                    param = new ConsentServiceRequestModel
                    {
                        ConsentCode = consentCode,
                        AppCode = "HAPPY_LIFE",
                        SiteCode = "HL_TermCon",
                        AuthId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? null : DeviceId.MyProperty,
                        SentFlag = true
                    };

                // The reply is an envelope with status, output and textError fields.
                string jsonDocs = await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, "lornevia/ConsentService/SentConsent", param);

                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // Status is compared as text, so only the exact string "True" counts as
                    // success; a missing field makes ToString throw, which falls to the catch.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // Output holds a JSON string that is itself deserialized into the
                            // response model.
                            var dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());

                            // A non-empty ErrorMessage is shown and leaves consentSubmitted false.
                            if (!string.IsNullOrWhiteSpace(dts.ErrorMessage))
                            {
                                await DisplayAlert("Alert", dts.ErrorMessage, "OK");
                                return;
                            }
                            var consentTransId = dts.ConsentTransId;
                            consentSubmitted = true;
                        }
                        else
                        {
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                            return;
                        }
                    }
                    else
                    {
                        // The service's textError is appended directly after the fixed message
                        // text.
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // Any parse, network or missing-field exception ends here with the generic
                // connection message, leaving consentSubmitted false.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill(); // Force close application
            // Reports the press as handled.
            return true;
        }
    }
}
