/*
 * Shows a terms-of-service or privacy-consent document, chosen by a page type string passed to the
 * constructor. The constructor sets the title and menu. Each time the page appears, RefreshData
 * posts a consent request for the matching site code, parses the JSON envelope, and fills the name
 * label, content label and banner image from the first returned item. Service errors, envelope
 * errors and exceptions are shown as alerts, and the loading popup is hidden afterwards.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.TermsPrivacyConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and read by RefreshData to pick both the title and the site
        /// code, so only "Terms" and "Privacy" lead to either.
        /// </summary>
        string PageType;
        public DetailPage(string _PageType)
        {
            InitializeComponent();
            PageType = _PageType;
            if(PageType == "Terms")
            {
                Title = "ข้อตกลงและเงื่อนไขการใช้บริการ";
            }else if (PageType == "Privacy")
            {
                Title = "มาตรการข้อมูลส่วนบุคคล";
            }
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // Builds the responsive tab menu for this page, registered under the key
            // "TPCDetailPage".
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "TPCDetailPage", this, true);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to the page reloads the content from the
            // service.
            await RefreshData();
        }
        async Task RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Exactly one of AuthId and NameId is set: a signed-in user is identified by
                // UserId, otherwise the device id is sent.
                ConsentServiceRequestModel param = new ConsentServiceRequestModel
                {
                    AppCode = "HAPPY_LIFE",
                    AuthId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? null : DeviceId.MyProperty,
                    NameId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null,
                    ConsentCode = null,
                };
                // Any other page type leaves SiteCode unset in the request.
                if(PageType == "Terms")
                {
                    param.SiteCode = "HL_TermCon";
                }else if(PageType == "Privacy")
                {
                    param.SiteCode = "HL_PrivacyConsent";
                }
                string jsonDocs = await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, "lornevia/ConsentService/GetSiteCode", param);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // The status is compared as text, so only the string "True" counts as success.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // When this check matches on ErrorMessage, the output is read as a single
                        // response object and its message is shown instead of content.
                        if (jsonDoc["output"].Contains("ErrorMessage"))
                        {
                            ConsentServiceResponseModel dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            await DisplayAlert("Alert", dts.ErrorMessage, "OK");
                            return;
                        }
                        else if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            IEnumerable<ConsentServiceResponseModel> dts = JsonConvert.DeserializeObject<IEnumerable<ConsentServiceResponseModel>>(jsonDoc["output"].ToString());
                            if (dts != null)
                            {
                                // Only the first item is used, and the banner gets no image source
                                // when that item has no DataFile.
                                nameLb.Text = dts.FirstOrDefault().SubjectThai;
                                contentLb.Text = dts.FirstOrDefault().ContentThai;
                                bannerImg.Source = dts.FirstOrDefault().DataFile?.ImageSrc;
                            }
                            else
                            {
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                                return;
                            }
                        }
                    }
                    else
                    {
                        // A failed status shows the envelope's textError appended to a fixed
                        // prefix.
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
            }
            finally
            {
                // Runs on every path, including the early returns after alerts and the exception
                // branch.
                await PopupExtension.HideLoading();
            }
        }
    }
}
