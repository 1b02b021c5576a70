/*
 * Consent launch screen that shows one consent's Thai subject, text and banner, and on close
 * records that consent's id in PrivacyId before leaving. When more consents remain and no
 * ConsentPage value was given, closing swaps this page for a ConsentLaunchPage over the remaining
 * list; otherwise it just pops. The FlagClick field keeps the close handler from running twice at
 * once. SubmitConsentAsync posts an accept request whose shape depends on whether a user id is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.TermsPrivacyConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyLaunchPage : ContentPage
    {
        private ConsentServiceResponseModel data = new ConsentServiceResponseModel();
        private List<ConsentServiceResponseModel> listData = new List<ConsentServiceResponseModel>();
        private string ConsentPage;

        /// <summary>
        /// _cons may be null; any non-blank _consentPage skips the follow-up consent page on close.
        /// </summary>
        public PrivacyLaunchPage(ConsentServiceResponseModel _data, List<ConsentServiceResponseModel> _cons, string _consentPage = null)
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            data = _data;
            // Copies the list so later changes to the caller's list don't reach this page.
            listData = _cons == null ? new List<ConsentServiceResponseModel>() : new List<ConsentServiceResponseModel>(_cons);
            ConsentPage = _consentPage;
        }

        #region FlagClick
        bool FlagClick = true;
        #endregion

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Assumes data is non-null; a null here throws from an async void method.
            nameLb.Text = data.SubjectThai;
            contentLb.Text = data.ContentThai;
            // With no DataFile, the banner source is null.
            bannerImg.Source = data.DataFile?.ImageSrc;
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A second tap while the first is still awaiting is ignored.
                if(FlagClick)
                {
                    FlagClick = false;
                    if (publicClassApi.CheckConnect())
                    {
                        PrivacyId.MyProperty = data.ConsentId.ToString();
                        // Example: two pending consents and a null ConsentPage insert the next
                        // page; a ConsentPage of "ConsentPage" or an empty list just pops.
                        if (listData.Any() && (string.IsNullOrWhiteSpace(ConsentPage) && ConsentPage != "ConsentPage"))
                        {
                            // Inserting below this page and then popping without animation lands
                            // the user on the new page, not on the one underneath.
                            Navigation.InsertPageBefore(new ConsentLaunchPage(listData), this);
                            await Navigation.PopAsync(false);
                        }
                        else
                        {
                            await Navigation.PopAsync(false);
                        }
                    }
                    else
                    {
                        await PopupExtension.PushPopup(new PopUpInternetPage());
                    }
                    FlagClick = true;
                }

            }
            catch
            {
                // Re-enables the button after a failure so it is not stuck.
                FlagClick = true;
            }

        }

        private async Task SubmitConsentAsync()
        {
            try
            {
                ConsentServiceRequestModel param = new ConsentServiceRequestModel();
                var methodPath = "";
                // A set user id sends a customer request with NameId; otherwise it sends a
                // prospect request with the device id as AuthId.
                if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
                {
                    param = new ConsentServiceRequestModel
                    {
                        ConsentCode = data.ConsentCode,
                        AppCode = "HAPPY_LIFE",
                        NameId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null,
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
                        AuthId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? null : DeviceId.MyProperty,
                        SentFlag = true
                    };
                    methodPath = "api/v3/Consent/Prospect/Accept";
                }

                string jsonDocs = await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, "lornevia/ConsentService/SentConsent", param);

                // Non-JSON text throws here and ends silently in the empty catch.
                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // A JSON boolean true converts to the string "True", so this comparison
                    // matches it.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            var dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());

                            // A non-blank ErrorMessage in the output ends the call without raising
                            // anything.
                            if (!string.IsNullOrWhiteSpace(dts.ErrorMessage))
                            {
                                return;
                            }
                            var consentTransId = dts.ConsentTransId;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                PrivacyId.MyProperty = data.ConsentId.ToString();
            }
            catch
            {

            }
            // Returning true keeps the page open: the hardware back button is consumed after the
            // consent id is recorded.
            return true;
        }
    }
}
