/*
 * Shows the consents a user has not yet answered, lets them pick accept or decline for each one,
 * and posts every answer to the consent service before closing the page. The constructor filters
 * the incoming list once, and that same list is bound to the view, checked for completeness and
 * walked on submit. The accept and decline handlers write each row's choice and switch off the
 * sibling option, then call ValidatedData. ValidatedData sets the submit button's colour, and
 * Submit_Clicked reads that colour to decide whether every row has an answer. One shared FlagClick
 * flag stops taps from overlapping across all the handlers.
 */
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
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
using Rg.Plugins.Popup.Popups;

namespace CustomerApp.Views.TermsPrivacyConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsentLaunchPage : ContentPage
    {
        /// <summary>
        /// The unanswered consents for this page, filtered in the constructor and bound to
        /// consentList.
        /// </summary>
        List<ConsentServiceResponseModel> listData = null;
        /// <summary>
        /// Re-entrancy guard shared by every tap handler on the page: a handler acts only while it
        /// is true, and sets it back to true on each path that finishes.
        /// </summary>
        private bool FlagClick = true;
        public ConsentLaunchPage(List<ConsentServiceResponseModel> _listData)
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "TutorialDetailPage", this, isMoreTabShow: true, isProfileTabShow: false, isTutorial: false);
            // Copies the caller's list so that filtering does not change the caller's instance.
            listData = new List<ConsentServiceResponseModel>(_listData);
            // Keeps only entries with a blank ConsentStatus, so only unanswered consents are
            // shown. For example, statuses "Y", "" and null leave two rows.
            listData = listData.Where(o => string.IsNullOrWhiteSpace(o.ConsentStatus)).ToList();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // RefreshData runs before ValidatedData, so the button colour reflects the bound rows
            // each time the page appears, including after returning from ConsentDetailPage.
            await RefreshData();
            ValidatedData();
        }
        async Task RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Binds the in-memory list only; no network call happens here.
                consentList.ItemsSource = listData;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
        async void Consent_Tapped(object sender, EventArgs e)
        {
            // The row Grid's BindingContext is the consent it displays.
            ConsentServiceResponseModel bind = ((Grid)sender).BindingContext as ConsentServiceResponseModel;
            if (FlagClick)
            {
                FlagClick = false;
                // FlagClick comes back only after the push completes, so a quick double tap opens
                // a single detail page.
                await Navigation.PushAsync(new ConsentDetailPage(bind, "ConsentLaunchPage"), false);
                FlagClick = true;
            }
        }
        /// <summary>
        /// Records an accept ("Y") for the tapped row, but only when the tapped option's FLAG is
        /// already true on entry.
        /// </summary>
        void Accept_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                CustomCheckBoxCircle currentBind = sender as CustomCheckBoxCircle;
                ItemCheckBox item = currentBind.ItemValue as ItemCheckBox;

                ConsentServiceResponseModel parentContext = (currentBind.BindingContext) as ConsentServiceResponseModel;
                if (item.FLAG)
                {
                    item.FLAG = true;
                    parentContext.ConsentStatus = "Y";

                    // ItemValue is cleared and then set to the same instance so the bindable
                    // property registers a change and the control redraws; setting an equal value
                    // alone raises no change.
                    currentBind.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                    currentBind.SetValue(CustomCheckBoxCircle.ItemValueProperty, item);

                    // Assumes every child of the parent Grid is a CustomCheckBoxCircle holding an
                    // ItemCheckBox, since each child is cast and dereferenced without a check.
                    var grid = (currentBind.Parent) as Grid;
                    foreach (var child in grid.Children)
                    {
                        CustomCheckBoxCircle cc = child as CustomCheckBoxCircle;
                        ItemCheckBox item2 = cc.ItemValue as ItemCheckBox;
                        // The comparison is by reference, so every option except the tapped one is
                        // switched off, which keeps a single choice per row.
                        if (item != item2)
                        {
                            item2.FLAG = false;
                            cc.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                            cc.SetValue(CustomCheckBoxCircle.ItemValueProperty, item2);
                        }
                    }

                    ValidatedData();
                }
                FlagClick = true;
            }
        }
        /// <summary>
        /// Mirrors Accept_Tapped but records a decline ("N") for the row's consent.
        /// </summary>
        void Cancel_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                CustomCheckBoxCircle currentBind = sender as CustomCheckBoxCircle;
                ItemCheckBox item = currentBind.ItemValue as ItemCheckBox;

                ConsentServiceResponseModel parentContext = (currentBind.BindingContext) as ConsentServiceResponseModel;
                if (item.FLAG)
                {
                    item.FLAG = true;
                    parentContext.ConsentStatus = "N";

                    currentBind.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                    currentBind.SetValue(CustomCheckBoxCircle.ItemValueProperty, item);

                    var grid = (currentBind.Parent) as Grid;
                    foreach (var child in grid.Children)
                    {
                        CustomCheckBoxCircle cc = child as CustomCheckBoxCircle;
                        ItemCheckBox item2 = cc.ItemValue as ItemCheckBox;
                        if (item != item2)
                        {
                            item2.FLAG = false;
                            cc.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                            cc.SetValue(CustomCheckBoxCircle.ItemValueProperty, item2);
                        }
                    }

                    ValidatedData();
                }
                FlagClick = true;
            }
        }

        /// <summary>
        /// Colours the submit button blue only when no row has a null ConsentStatusFlag, and dark
        /// gray otherwise. Submit_Clicked reads this colour as its completeness check.
        /// </summary>
        void ValidatedData()
        {
            bool isNull = false;
            isNull = listData.Any(o => o.ConsentStatusFlag == null);
            if (!isNull)
            {
                submitBtn.BackgroundColor = Color.FromHex("#004D9D");
            }
            else
            {
                submitBtn.BackgroundColor = Color.DarkGray;
            }
        }
        /// <summary>
        /// Sends each answer in turn and pops the page only if every send succeeds. It stops at the
        /// first failure, so answers sent before the failure stay sent.
        /// </summary>
        async void Submit_Clicked(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                if (Utility.CheckInternetConnection())
                {
                    try
                    {
                        await PopupExtension.ShowLoading();
                        // Because the completeness check is the button colour, this branch depends
                        // on ValidatedData having run after the latest change.
                        if (submitBtn.BackgroundColor == Color.DarkGray)
                        {
                            await DisplayAlert("Alert", "กรุณากรอกข้อมูลให้ครบ", "OK");
                            FlagClick = true;
                            return;
                        }
                        else
                        {
                            foreach (ConsentServiceResponseModel item in listData)
                            {
                                ConsentServiceRequestModel param = new ConsentServiceRequestModel();
                                string UrlApi = "";
                                // A signed-in user is identified by NameId. Otherwise the request
                                // carries SiteCode and the device id as AuthId.
                                if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
                                {
                                    param = new ConsentServiceRequestModel
                                    {
                                        ConsentCode = item.ConsentCode,
                                        AppCode = "HAPPY_LIFE",
                                        NameId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null
                                    };
                                    // ConsentStatusFlag.Value relies on the colour check above,
                                    // which is passed only when no flag is null.
                                    if (item.ConsentStatusFlag.Value)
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
                                        ConsentCode = item.ConsentCode,
                                        AppCode = "HAPPY_LIFE",
                                        SiteCode = "HL_Consent",
                                        AuthId = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? null : DeviceId.MyProperty
                                    };
                                    if (item.ConsentStatusFlag.Value)
                                    {
                                        param.SentFlag = true;
                                    }
                                    else
                                    {
                                        param.SentFlag = false;
                                    }
                                }
                                // SubmitConsentAsync catches its own exceptions and returns false
                                // with a message, so failures from the service land here rather
                                // than in the catch below.
                                var result = await SubmitConsentAsync(UrlApi, param);
                                if (!result.Item1)
                                {
                                    await PopupExtension.HideLoading();
                                    await DisplayAlert("Alert", result.Item2, "OK");
                                    FlagClick = true;
                                    return;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await PopupExtension.HideLoading();
                        await DisplayAlert("Alert", ex.Message, "OK");
                        FlagClick = true;
                        return;
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early returns, so the
                        // loading popup is always dismissed.
                        await PopupExtension.HideLoading();
                    }

                    // Reached only when all items were sent without an error.
                    await Navigation.PopAsync(false);
                }
                else
                {
                    // With no connection, nothing is sent and the page stays open.
                    await PopupExtension.PushPopup(new PopUpInternetPage());
                }
                FlagClick = true;
            }
        }

        /// <summary>
        /// Returns (true, empty) only when status is "True", output is not blank and the
        /// deserialized ErrorMessage is blank. Otherwise it returns false with the service's
        /// ErrorMessage or a fixed connection-error message.
        /// </summary>
        private async Task<Tuple<bool, string>> SubmitConsentAsync(string methodPath, ConsentServiceRequestModel param)
        {
            try
            {
                // The request always goes to the SentConsent path on the happy-service base URL.
                var jsonDocs = await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, "lornevia/ConsentService/SentConsent", param);
                var jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // The status is compared as text, so it must read exactly "True".
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            ConsentServiceResponseModel dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            if (!string.IsNullOrWhiteSpace(dts.ErrorMessage))
                            {
                                return new Tuple<bool, string>(false, dts.ErrorMessage);
                            }
                            else
                            {
                                return new Tuple<bool, string>(true, string.Empty);
                            }
                        }
                        else
                        {
                            return new Tuple<bool, string>(false, "เกิดข้อผิดพลาดในการเชื่อมต่อ Service");
                        }
                    }
                    else
                    {
                        return new Tuple<bool, string>(false, "เกิดข้อผิดพลาดในการเชื่อมต่อ Service");
                    }
                }
                else
                {
                    return new Tuple<bool, string>(false, "เกิดข้อผิดพลาดในการเชื่อมต่อ Service");
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing "status" or "output" key or unparsable JSON,
                // becomes the same fixed message.
                return new Tuple<bool, string>(false, "เกิดข้อผิดพลาดในการเชื่อมต่อ Service");
            }
        }
    }
}
