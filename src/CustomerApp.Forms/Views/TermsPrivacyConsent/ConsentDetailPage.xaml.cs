/*
 * Shows one consent record's subject, content and banner, and lets the user switch it between
 * accepted and declined with two circle check boxes. OnAppearing fills the labels and calls
 * RefresData, which rebuilds both check box items from the record's status and attaches the tap
 * handlers. A tap changes the status on the shared record and, when no page type was given, calls
 * SubmitConsentAsync, which posts the choice and either confirms it or rolls it back. The tap
 * handlers and the submit method share submitFlag, previousStatus and FlagClick.
 */
using Acr.UserDialogs;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.TermsPrivacyConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsentDetailPage : ContentPage
    {
        /// <summary>
        /// The consent record shown and edited here; the tap handlers write its ConsentStatus
        /// directly.
        /// </summary>
        ConsentServiceResponseModel data;
        List<ItemCheckBox> listSubmit;
        /// <summary>
        /// Blocks a second tap while a submit is awaited; true when no tap is being handled.
        /// </summary>
        bool FlagClick;
        /// <summary>
        /// True while the current choice is "accepted"; the tap handlers use it to ignore a tap on
        /// the option that is already chosen.
        /// </summary>
        bool submitFlag;
        string pageType;
        /// <summary>
        /// Status before the last tap, restored if saving fails.
        /// </summary>
        string previousStatus;
        public ConsentDetailPage(ConsentServiceResponseModel _data, string _pageType = null)
        {
            FlagClick = true;
            InitializeComponent();
            data = new ConsentServiceResponseModel();
            data = _data;
            // Example: a 40-character subject becomes its first 29 characters plus "..." on a
            // phone, but stays whole on a tablet, where the limit is 60.
            if (Device.Idiom == TargetIdiom.Phone)
                Title = data.SubjectThai.Length > 30 ? $"{data.SubjectThai.Substring(0, 29)}..." : data.SubjectThai;
            else if (Device.Idiom == TargetIdiom.Tablet)
                Title = data.SubjectThai.Length > 60 ? $"{data.SubjectThai.Substring(0, 59)}..." : data.SubjectThai;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "TPCDetailPage", this, true, false, true);

            pageType = _pageType;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            nameLb.Text = data.SubjectThai;
            contentLb.Text = data.ContentThai;
            bannerImg.Source = data.DataFile?.ImageSrc;
            // Runs on every appearance, so coming back to the page rebuilds the check box state
            // from data.
            RefresData();
        }

        void RefresData()
        {
            // With the launch page type the stack starts hidden, but a status other than "Y" below
            // shows it again.
            if (!string.IsNullOrWhiteSpace(pageType) && pageType == "ConsentLaunchPage")
                chkboxStk.IsVisible = false;

            listSubmit = new List<ItemCheckBox>();

            listSubmit.Add(new ItemCheckBox { Text = "ยินยอม", FLAG = false });
            listSubmit.Add(new ItemCheckBox { Text = "ไม่ยินยอม", FLAG = false });
            // An empty status leaves both items unchecked and keeps submitFlag as it is, which is
            // false on first load.
            if (!string.IsNullOrWhiteSpace(data.ConsentStatus))
            {
                if (data.ConsentStatus.Equals("Y"))
                {
                    listSubmit[0].FLAG = true;
                    submitFlag = true;
                    // An already accepted consent hides the choice stack.
                    chkboxStk.IsVisible = false;
                }
                else
                {
                    listSubmit[1].FLAG = true;
                    submitFlag = false;
                    chkboxStk.IsVisible = true;
                }
            }


            acceptFlag.ItemValue = listSubmit[0];
            cancelFlag.ItemValue = listSubmit[1];

            acceptFlag.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Accepting does nothing while the consent is already accepted.
                    if (submitFlag)
                        return;

                    if (listSubmit[0].FLAG)
                    {
                        // Clearing FlagClick before the await stops repeated taps from starting
                        // overlapping submits.
                        if (FlagClick)
                        {
                            FlagClick = false;
                            listSubmit[1].FLAG = false;
                            // Clearing first makes the control see a property change, even though
                            // the same item object is set again.
                            cancelFlag.ClearValue(Controls.CustomCheckBoxCircle.ItemValueProperty);
                            cancelFlag.SetValue(Controls.CustomCheckBoxCircle.ItemValueProperty, listSubmit[1]);
                            // Kept so the finally block of SubmitConsentAsync can undo this
                            // change.
                            previousStatus = data.ConsentStatus;
                            data.ConsentStatus = "Y";
                            submitFlag = true;
                            // With a page type set, nothing is posted and the new status only
                            // stays on data.
                            if (string.IsNullOrWhiteSpace(pageType))
                                await SubmitConsentAsync();

                            FlagClick = true;

                        }

                    }
                })
            });

            cancelFlag.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Declining does nothing while the consent is already declined; otherwise this
                    // mirrors the accept handler.
                    if (!submitFlag)
                        return;

                    if (listSubmit[1].FLAG)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            listSubmit[0].FLAG = false;
                            acceptFlag.ClearValue(Controls.CustomCheckBoxCircle.ItemValueProperty);
                            acceptFlag.SetValue(Controls.CustomCheckBoxCircle.ItemValueProperty, listSubmit[0]);
                            previousStatus = data.ConsentStatus;
                            data.ConsentStatus = "N";
                            submitFlag = false;
                            if (string.IsNullOrWhiteSpace(pageType))
                                await SubmitConsentAsync();

                            FlagClick = true;
                        }

                    }
                })
            });
        }
        /// <summary>
        /// Posts the current choice, then on success shows a confirmation and rebuilds the check
        /// boxes; every other path leaves saved false, so the finally block restores the previous
        /// state.
        /// </summary>
        async Task SubmitConsentAsync()
        {
            bool saved = false;
            try
            {
                await PopupExtension.ShowLoading();
                ConsentServiceRequestModel param = new ConsentServiceRequestModel();
                // A signed-in user is identified by NameId; otherwise the request carries SiteCode
                // and the device id as AuthId.
                if (!string.IsNullOrWhiteSpace(PublicClass.UserId.MyProperty))
                {
                    param = new ConsentServiceRequestModel
                    {
                        ConsentCode = data.ConsentCode,
                        AppCode = "HAPPY_LIFE",
                        NameId = !string.IsNullOrWhiteSpace(PublicClass.UserId.MyProperty) ? $"{PublicClass.UserId.MyProperty}" : null
                    };
                    // submitFlag was already switched by the tap handler, so this sends the new
                    // choice.
                    if (submitFlag)
                    {
                        param.SentFlag = true;
                    }
                    else
                    {
                        param.SentFlag = false;
                    }
                }
                else
                {
                    param = new ConsentServiceRequestModel
                    {
                        ConsentCode = data.ConsentCode,
                        AppCode = "HAPPY_LIFE",
                        SiteCode = "HL_Consent",
                        AuthId = !string.IsNullOrWhiteSpace(PublicClass.UserId.MyProperty) ? null : PublicClass.DeviceId.MyProperty
                    };
                    if (submitFlag)
                    {
                        param.SentFlag = true;
                    }
                    else
                    {
                        param.SentFlag = false;
                    }
                }

                var jsonDocs = await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, "lornevia/ConsentService/SentConsent", param);

                JObject jsonDoc = JObject.Parse(jsonDocs.ToString());
                if (jsonDoc != null)
                {
                    // The status token is compared as text; a JSON boolean true turns into "True"
                    // through ToString.
                    string status = jsonDoc["status"].ToString();
                    if (status == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            ConsentServiceResponseModel dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            // A service error message counts as a failure, so returning here still
                            // runs the rollback in finally.
                            if (!string.IsNullOrWhiteSpace(dts.ErrorMessage))
                            {
                                await DisplayAlert("Alert", dts.ErrorMessage, "OK");
                                return;
                            }
                            int nn = dts.ConsentTransId;
                            saved = true;
                            await DisplayAlert("Alert", "บันทึกข้อมูลแล้ว", "OK");
                            // Rebuilds the check boxes from the saved status.
                            RefresData();
                        }
                        else
                        {
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                            return;
                        }
                    }
                    else
                    {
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
                await PopupExtension.HideLoading();
                // Example: a user on "N" taps accept, so submitFlag becomes true and status "Y";
                // if the post fails, status returns to "N", submitFlag flips back to false, and
                // RefresData marks decline again. The flip also restores the flag when
                // previousStatus was empty, because RefresData then leaves submitFlag unchanged.
                if (!saved)
                {
                    data.ConsentStatus = previousStatus;
                    submitFlag = !submitFlag;
                    RefresData();
                }
            }
        }


    }
}
