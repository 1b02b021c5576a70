/*
 * Shows one consent document as HTML in a web view, using either the record passed in or, when
 * there is none or the mode is "Privacy", the record fetched from the GetSiteCode consent service.
 * Before display, the HTML is rewritten to add a close button and a custom font, with larger
 * sizing on iPhones. Close_Clicked and OnDisappearing share the FlagClick guard, store the shown
 * record's ConsentId in PrivacyId.MyProperty, and, when the mode string is null or blank and there
 * are remaining consents, route the user to ConsentLaunchPage. The loading overlay is shown in
 * OnAppearing and hidden on every exit path.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
namespace CustomerApp.Views.TermsPrivacyConsent
{
    public partial class PopupTC : ContentPage
    {
        /// <summary>
        /// The record being displayed, whose ConsentId is stored on leaving; the second constructor
        /// sets it to null, which forces a fetch in OnAppearing.
        /// </summary>
        private ConsentServiceResponseModel data = new ConsentServiceResponseModel();
        /// <summary>
        /// Consents handed to ConsentLaunchPage; the first constructor copies the caller's list, so
        /// later changes to that list are not seen here.
        /// </summary>
        private List<ConsentServiceResponseModel> listData = new List<ConsentServiceResponseModel>();
        /// <summary>
        /// Mode string: "Privacy" always fetches and only pops on close, while null or blank allows
        /// routing to ConsentLaunchPage.
        /// </summary>
        private string ConsentPage = null;
        INavigation Navigation1 = null;
        public PopupTC(ConsentServiceResponseModel _data, List<ConsentServiceResponseModel> _cons, string _consentPage = null)
        {
            InitializeComponent();
            // Pads the page on iOS so content stays clear of the status bar and notch.
            On<iOS>().SetUseSafeArea(true);
            data = _data;
            // A null list becomes empty, so the Any() checks later never throw.
            listData = _cons == null ? new List<ConsentServiceResponseModel>() : new List<ConsentServiceResponseModel>(_cons);
            ConsentPage = _consentPage;
        }

        /// <summary>
        /// Used when only a mode is known; with data null, OnAppearing always calls the service.
        /// </summary>
        public PopupTC(string _consentPage)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            data = null;
            listData = new List<ConsentServiceResponseModel>();
            ConsentPage = _consentPage;
            Navigation1 = Navigation;
        }

        /// <summary>
        /// Re-entry guard shared by Close_Clicked and OnDisappearing; it is cleared before
        /// navigation and set again afterwards, including in the catch blocks.
        /// </summary>
        bool FlagClick = true;
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                await PopupExtension.ShowLoading();
                // When offline, only the internet popup is shown and the web view keeps its
                // previous content.
                if (CustomerApp.PublicClass.publicClassApi.CheckConnect() == false)
                {
                    await PopupExtension.PushPopup(new PopUpInternetPage());
                }
                else
                {
                    ConsentServiceResponseModel consentData = data;
                    // A passed-in record is ignored in "Privacy" mode, so that mode always shows
                    // the service's current version.
                    if (data == null || ConsentPage == "Privacy")
                    {
                        consentData = await GetPrivacyDataAsync1();
                    }
                    nameLb.Text = consentData.SubjectThai;
                    contentLb.Text = consentData.ContentThai;
                    bannerImg.Source = consentData.DataFile?.ImageSrc;
                    string html = "";
                    if (consentData != null)
                    {
                        // The document body arrives as bytes in DataFile.FileData and is decoded
                        // as UTF-8 to get the HTML text.
                        html = Encoding.UTF8.GetString(consentData.DataFile.FileData, 0, consentData.DataFile.FileData.Length);

                        // iPhones get a 150px button and 40–50 font sizes; every other device gets
                        // a 60px button and size 20.
                        if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone)
                        {
                            // The button calls Web_To_XamarinFormsAction('PopupTC') from inside
                            // the page; Replace needs the exact text "</body>", so HTML without it
                            // gets no button.
                            html = html.Replace(@"</body>", @"    <div style='text-align: center;vertical-align: middle;'>
                                                               <button  onclick=""Web_To_XamarinFormsAction('PopupTC')""  style='background-color: #0057a8;height: 150px;line-height: 60px; width: 100%;color: white;border: 0px; font-family: dbozonex; font-size: 50;'>ปิด</button>
                                                        </div>
                                                    </body>");
                            // Only a bare "<body>" tag with no attributes is matched and restyled.
                            html = html.Replace(@"<body>", @"<body style='padding: 0px; margin: 0px; font-family: dbozonex;  font-size: 40; '>");
                            // Enlarges policy table header and data cells, but only when the
                            // selector text appears exactly as written here.
                            html = html.Replace(@".policy-table tbody tr th {", @".policy-table tbody tr th {  font-size: 40;");
                            html = html.Replace(@".policy-table tbody tr td {", @".policy-table tbody tr td {  font-size: 40;");
                            // The font-face rule is put inside the document's existing style
                            // block, so nothing is added if there is no "</style>".
                            html = html.Replace(@"</style>", @"    @font-face {font-family: dbozonex;src: url('fonts/dbozonex.ttf')}</style>");
                        }
                        else
                        {
                            html = html.Replace(@"</body>", @"    <div style='text-align: center;vertical-align: middle;'>
                                                               <button  onclick=""Web_To_XamarinFormsAction('PopupTC')""  style='background-color: #0057a8;height: 60px;line-height: 60px; width: 100%;color: white;border: 0px; font-family: dbozonex; font-size: 20;'>ปิด</button>
                                                        </div>
                                                    </body>");
                            html = html.Replace(@"<body>", @"<body style='padding: 0px; margin: 0px; font-family: dbozonex '>");
                            html = html.Replace(@"</style>", @"    @font-face {font-family: dbozonex;src: url('fonts/dbozonex.ttf')}</style>");
                        }
                        WebTestHtml.Source = new HtmlWebViewSource { Html = html };
                    }
                    // Layout settings are applied whether or not HTML was loaded.
                    WebTestHtml.BackgroundColor = Color.Black;
                    WebTestHtml.HorizontalOptions = LayoutOptions.FillAndExpand;
                    WebTestHtml.VerticalOptions = LayoutOptions.FillAndExpand;
                    WebTestHtml.MinimumWidthRequest = 100;
                    WebTestHtml.MinimumHeightRequest = 100;
                }
                // GetPrivacyDataAsync1 also hides the overlay, so on the fetch path this is a
                // second hide.
                await PopupExtension.HideLoading();
            }
            catch (Exception ex)
            {
                await PopupExtension.HideLoading();
            }

        }

        /// <summary>
        /// ปิดหน้านี้และเข้าหน้า ConsentLaunch
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void  Close_Clicked(object sender, EventArgs e)
        {
            try
            {
           
                // Ignores taps while a previous close is still navigating.
                if (FlagClick == true)
                {
                    FlagClick = false;
                    if (CustomerApp.PublicClass.publicClassApi.CheckConnect() == true)
                    {
                        if (ConsentPage == "Privacy")
                        {
                            // Privacy mode only returns to the previous page and does not set
                            // PrivacyId.
                            await Navigation.PopAsync(false);
                        }
                        else
                        {
                            CustomerApp.PublicClass.PrivacyId.MyProperty = data.ConsentId.ToString();
                            // Routes to ConsentLaunchPage only when ConsentPage is null or blank.
                            // For example, with ConsentPage null and two consents it routes; with
                            // "ConsentPage" or any other value it only pops.
                            if (listData.Any() && (string.IsNullOrWhiteSpace(ConsentPage) && ConsentPage != "ConsentPage"))
                            {
                                // Inserting the launch page underneath and then popping without
                                // animation leaves the user on it without a push transition.
                                Navigation.InsertPageBefore(new ConsentLaunchPage(listData), this);
                                await Navigation.PopAsync(false);
                            }
                            else
                            {
                                await Navigation.PopAsync(false);
                            }
                        }
                    }
                    else
                    {
                        await PopupExtension.PushPopup(new PopUpInternetPage());
                    }
                    // While the flag is false during the awaited pop, OnDisappearing skips its own
                    // routing, so the launch page is not added twice.
                    FlagClick = true;
                }
            }
            catch (Exception ex)
            {
                FlagClick = true;
            }

        }

        /// <summary>
        /// ดึง Content Privacy Consent จาก Method Service GetSiteCode
        /// </summary>
        /// <returns></returns>
        private async Task<ConsentServiceResponseModel> GetPrivacyDataAsync1()
        {
            try
            {
                ConsentServiceRequestModel param = new ConsentServiceRequestModel
                {
                    AppCode = "HAPPY_LIFE",
                    SiteCode = "HL_PrivacyConsent",
                    AuthId = string.IsNullOrWhiteSpace(CustomerApp.PublicClass.UserId.MyProperty) ? CustomerApp.PublicClass.DeviceId.MyProperty : null,
                    NameId = !string.IsNullOrWhiteSpace(CustomerApp.PublicClass.UserId.MyProperty) ? CustomerApp.PublicClass.UserId.MyProperty : null,
                    ConsentCode = null
                };
                string Output = await CustomerApp.PublicClass.publicClassApi.PostDataConsentApiAsync(CustomerApp.PublicClass.publicClassApi.UrlApiHappyService, "lornevia/ConsentService/GetSiteCode", param);
                JObject jsonDoc = JObject.Parse(Output);
                ConsentServiceResponseModel list = new ConsentServiceResponseModel();
                if (jsonDoc != null)
                {
                    // The boolean status token turns into the text "True" when true.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // When this check matches, output is read as a single object and its
                        // ErrorMessage is shown instead of a record.
                        if (jsonDoc["output"].Contains("ErrorMessage"))
                        {
                            ConsentServiceResponseModel dt = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            await DisplayAlert("Alert", dt.ErrorMessage, "OK");
                            list = null;
                        }
                        else if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            var temp = JsonConvert.DeserializeObject<IEnumerable<ConsentServiceResponseModel>>(jsonDoc["output"].ToString());
                            if (temp != null && temp.Any())
                            {
                                // Only the first record is used when the service returns several.
                                list = temp.FirstOrDefault();
                            }
                            else
                            {
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                                list = null;
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด", "OK");
                            list = null;
                        }
                    }
                    else
                    {
                        // A false status shows the service's textError after the generic message.
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        list = null;
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "เกิดข้อผิดพลาด", "OK");
                    list = null;
                }
                await CustomerApp.Utilitys.Extensions.PopupExtension.HideLoading();
                return list;

            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", "เกิดข้อผิดพลาด", "OK");
                ConsentServiceResponseModel list = null;
                await CustomerApp.Utilitys.Extensions.PopupExtension.HideLoading();
                return list;
            }
        }

        /// <summary>
        /// ยิง Method SentConsent
        /// </summary>
        /// <returns></returns>
        private async Task SubmitConsentAsync()
        {
            try
            {
                ConsentServiceRequestModel param = new ConsentServiceRequestModel();
                string methodPath = "";
                if (!string.IsNullOrWhiteSpace(CustomerApp.PublicClass.UserId.MyProperty))
                {
                    param = new ConsentServiceRequestModel
                    {
                        ConsentCode = data.ConsentCode,
                        AppCode = "HAPPY_LIFE",
                        NameId = !string.IsNullOrWhiteSpace(CustomerApp.PublicClass.UserId.MyProperty) ? CustomerApp.PublicClass.UserId.MyProperty : null,
                        SentFlag = true
                    };
                    methodPath = "/api/v3/Consent/Customer/Accept";
                }
                else
                {
                    param = new ConsentServiceRequestModel
                    {
                        ConsentCode = data.ConsentCode,
                        AppCode = "HAPPY_LIFE",
                        SiteCode = "HL_PrivacyConsent",
                        AuthId = string.IsNullOrWhiteSpace(CustomerApp.PublicClass.UserId.MyProperty) ? CustomerApp.PublicClass.DeviceId.MyProperty : null,
                        SentFlag = true
                    };
                    methodPath = "api/v3/Consent/Prospect/Accept";
                }

                string output = await CustomerApp.PublicClass.publicClassApi.PostDataConsentApiAsync(CustomerApp.PublicClass.publicClassApi.UrlApiHappyService, "lornevia/ConsentService/SentConsent", param);
                JObject jsonDoc = JObject.Parse(output);

                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            ConsentServiceResponseModel dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            if (!string.IsNullOrWhiteSpace(dts.ErrorMessage))
                            {
                            }
                            else
                            {
                                int consentTransId = dts.ConsentTransId;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the page stays open. Only
        /// PrivacyId is recorded, and a failure such as data being null is ignored.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                CustomerApp.PublicClass.PrivacyId.MyProperty = data.ConsentId.ToString();
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Repeats the close routing when the page leaves by some other route. It pushes
        /// ConsentLaunchPage when online and the mode is null or blank, and does nothing in
        /// "Privacy" mode.
        /// </summary>
        protected override async void OnDisappearing()
        {
            try
            {
                if (FlagClick == true)
                {
                    FlagClick = false;
                    if (ConsentPage == "Privacy")
                    {

                    }
                    else
                    {
                        if (CustomerApp.PublicClass.publicClassApi.CheckConnect() == true)
                        {
                            // The PrivacyId.MyProperty assignment happens only when online.
                            CustomerApp.PublicClass.PrivacyId.MyProperty = data.ConsentId.ToString();
                            if (listData.Any() && (string.IsNullOrWhiteSpace(ConsentPage) && ConsentPage != "ConsentPage"))
                            {
                                await Navigation.PushAsync(new ConsentLaunchPage(listData), false);
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }
                    FlagClick = true;
                }
            }
            catch (Exception ex)
            {
                FlagClick = true;
            }



        }
    }
}
