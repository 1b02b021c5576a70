/*
 * Loads the consent list for the current user or device from the consent service's GetSiteCode
 * endpoint every time the page appears, and shows it in a list. Selecting a row opens
 * ConsentDetailPage for that consent. A FlagClick guard prevents a second navigation while one is
 * in progress.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Utilitys;
using CustomerApp.PublicClass;

namespace CustomerApp.Views.TermsPrivacyConsent
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsentMainPage : ContentPage
    {
        /// <summary>
        /// Stops repeated selections from pushing more than one detail page.
        /// </summary>
        private bool FlagClick = true;
        public ConsentMainPage()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "TutorialDetailPage", this, isMoreTabShow: true, isProfileTabShow: false, isTutorial: false);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance, so the list reflects answers given on the detail page.
            await RefreshData();
        }

        async Task RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Only one of AuthId and NameId is set: the user id when someone is signed in,
                // otherwise the device id.
                ConsentServiceRequestModel param = new ConsentServiceRequestModel
                {
                    SiteCode = "HL_Consent",
                    AppCode = "HAPPY_LIFE",
                    AuthId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? null : DeviceId.MyProperty,
                    NameId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null,
                    ConsentCode = null
                };
                string UrlApi = "lornevia/ConsentService/GetSiteCode";
                var jsonDocs =await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, UrlApi, param);
                var jsonDoc = JObject.Parse(jsonDocs);
                
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // In this branch the output is read as a single response model and its
                        // ErrorMessage is shown instead of a list.
                        if (jsonDoc["output"].Contains("ErrorMessage"))
                        {
                            ConsentServiceResponseModel dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            await DisplayAlert("Alert", dts.ErrorMessage, "OK");
                            return;
                        }
                        else
                        {
                            // A blank output leaves the list unchanged and shows no alert.
                            if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                            {
                                IEnumerable<ConsentServiceResponseModel> dts = JsonConvert.DeserializeObject<IEnumerable<ConsentServiceResponseModel>>(jsonDoc["output"].ToString());
                                if (dts != null)
                                {
                                    // Clearing ItemsSource first makes the ListView rebind even
                                    // when it receives an equivalent sequence.
                                    consentList.ItemsSource = null;
                                    consentList.ItemsSource = dts;
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A status other than "True" shows the service's textError after a fixed
                        // prefix.
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the request, parsing or deserialization shows a single fixed
                // connection-error message.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
            }
            finally
            {
                // Runs on every exit, including the early returns, so the loading popup never
                // stays on screen.
                await PopupExtension.HideLoading();
            }
            
        }

        async void Consent_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end raises this event again with null, and this return
            // ignores that call.
            if (e.SelectedItem == null) return;
            var bind = e.SelectedItem as ConsentServiceResponseModel;

            if (FlagClick)
            {
                FlagClick = false;
                // The detail page is opened without the caller-name argument that
                // ConsentLaunchPage passes.
                await Navigation.PushAsync(new ConsentDetailPage(bind), false);
                FlagClick = true;
            }
            ((Xamarin.Forms.ListView)sender).SelectedItem = null;
        }
    }
}
