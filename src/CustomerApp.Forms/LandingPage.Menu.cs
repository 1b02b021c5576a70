/*
 * Wires the landing page's menu tiles to tap handlers and holds the async helpers the page uses to
 * load tutorial, consent, customer tier and popup data. CreateFunc creates one
 * TapGestureRecognizer per tile. Most handlers first check connectivity, then use the shared
 * FlagClick field as a busy gate. They push a page or hand a destination key to FunctionLogin,
 * record a Firebase event, often post an EventTrackingModel, and finally reopen the gate. The
 * loader methods catch their own exceptions, so a failed request leaves the page as it was.
 * LayoutChildren stores the first usable page width in WidthDevice.MyProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views;
using CustomerApp.Views.Helper;
using CustomerApp.Views.InsurancePlan;
using CustomerApp.Views.Message;
using CustomerApp.Views.TermsPrivacyConsent;
using CustomerApp.Views.Tutorials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CustomerApp
{
    public partial class LandingPage : ContentPage, INavigationActionBarConfig
    {
        
        /// <summary>
        /// Builds and attaches every tap handler for the menu, so it must run once after the named
        /// tiles (StackSearchHospital, StackProduct and the rest) exist. Running it again would add
        /// a second recognizer to each tile, and one tap would then fire two handlers.
        /// </summary>
        void CreateFunc()
        {
            //TAP จาก Fucuntion
            var TapFuncSearchHp = new TapGestureRecognizer();
            // When offline, this handler shows PopUpInternetPage and returns before touching
            // FlagClick. A tap with no connection therefore never blocks later taps.
            TapFuncSearchHp.Tapped += async (sender, e) =>
           {
               //Check CheckConnect Internet
               if (!publicClassApi.CheckConnect())
               {
                   // Display Popup config not connect internet
                   await Navigation.PushPopupAsync(new PopUpInternetPage());
                   return;
               }
               // FlagClick is shared by every handler in this page. While one handler awaits its
               // navigation, a second tap on any tile finds it false and is ignored. The flag is
               // set back to true only after navigation and tracking return, and that reopens all
               // tiles.
               if (FlagClick == true)
               {
                   FlagClick = false;
                   // Location permission status is refreshed only on Android. On other platforms
                   // Hospital receives whatever value the permisStatus field already holds.
                   if (Device.RuntimePlatform == "Android")
                   {
                       permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Location);
                   }
                   // The page is pushed first and analytics are sent afterwards. The tracking
                   // calls therefore run once PushAsync has returned, not before the user sees the
                   // new page.
                   await Navigation.PushAsync(new Hospital(permisStatus), false);
                   eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-ค้นหาโรงพยาบาล", "homepage"));
                   try
                   {
                    // The page-view event pairs a menu value with click_from_main_menu. The other
                    // tiles reuse this shape with their own TrackMenuValue.
                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel()
                        {
                            Menu = TrackMenuValue.search_hospital.ToString(),
                            Action = TrackActionValue.click_from_main_menu.ToString(),
                        }
                    };
                    // The tracking post is not awaited, so FlagClick is reset without waiting for
                    // it. The surrounding catch sees only exceptions raised while the call is
                    // being made.
                    publicClassApi.EventTrackingApiAsync(myEvent);
                   }catch{}
                   FlagClick = true;
               }
           };
            StackSearchHospital.GestureRecognizers.Add(TapFuncSearchHp);
            //กดเบอร์ฉุกเฉิน
            var TapFuncEmergency = new TapGestureRecognizer();
            TapFuncEmergency.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    // This handler pushes EmergencyCall with no analytics. It uses the same
                    // offline check and FlagClick gate as the others.
                    await Navigation.PushAsync(new EmergencyCall(), false);
                    FlagClick = true;
                }
            };
            //ประกันที่เหมาะกับคุณ
            var TapFuncProduct = new TapGestureRecognizer();
            TapFuncProduct.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    // Pushes InsuranceMain directly, without going through FunctionLogin. Its
                    // tracking post is wrapped in try/catch like the hospital search one.
                    await Navigation.PushAsync(new InsuranceMain(), false);
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-แบบประกันที่เหมาะกับคุณ", "homepage"));
                    try
                    {
                        EventTrackingModel myEvent = new EventTrackingModel()
                        {
                            Event = TrackEventValue.happy_life_page_view.ToString(),
                            FormFields = new EventPageViewModel()
                            {
                                Menu = TrackMenuValue.products.ToString(),
                                Action = TrackActionValue.click_from_main_menu.ToString(),
                            }
                        };
                        publicClassApi.EventTrackingApiAsync(myEvent);
                    }
                    catch{}
                    FlagClick = true;
                }
            };
            StackProduct.GestureRecognizers.Add(TapFuncProduct);
            //บัตรสมาชิก
            var TapFuncMyInfo = new TapGestureRecognizer();
            TapFuncMyInfo.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    // Tiles that pass a key to FunctionLogin.ShowNavigationLoginAsync leave the
                    // navigation choice to that call. The key string ("CustomerProfile" here;
                    // "Claim", "PayMent", "Benefits", "DocElc", "EService" and "Eloan" in the
                    // other handlers) is the only thing that differs between them.
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, "CustomerProfile");
                    // This tile records only the Firebase event. No EventTrackingModel is posted
                    // for it.
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-ข้อมูลของฉัน", "homepage"));
                    FlagClick = true;
                }
            };
            StackPersonalInformation.GestureRecognizers.Add(TapFuncMyInfo);
            //กด เคลมโทรศัพท์มือถือ
            var TapFuncClaim = new TapGestureRecognizer();
            TapFuncClaim.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick)
                {
                    FlagClick = false;
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, "Claim");
                    
                    //Analytics firebase
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-เคลม", "homepage"));
                    //API
                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel()
                        {
                            Menu = TrackMenuValue.claim.ToString(),
                            Action = TrackActionValue.click_from_main_menu.ToString(),
                        }
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    FlagClick = true;
                }
            };
            StackClaim.GestureRecognizers.Add(TapFuncClaim);

            ///กด PayMent
            var TapFuncPayMent = new TapGestureRecognizer();
            TapFuncPayMent.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, "PayMent");
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-ชำระเงิน/ใบแจ้งเตือนชำระเบี้ย", "homepage"));
                    // Analytics for the payment tile use TrackMenuValue.payment. The Firebase
                    // label is the Thai menu caption.
                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel()
                        {
                            Menu = TrackMenuValue.payment.ToString(),
                            Action = TrackActionValue.click_from_main_menu.ToString(),
                        }
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    FlagClick = true;
                }
            };
            StackPayMent.GestureRecognizers.Add(TapFuncPayMent);
            //กด Benefits
            var TapFuncBenefits = new TapGestureRecognizer();
            TapFuncBenefits.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, "Benefits");
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-ผลประโยชน์ตามกรมธรรม์", "homepage"));
                    // Policy benefits are tracked under TrackMenuValue.policy_benefits after the
                    // login helper returns.
                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel()
                        {
                            Menu = TrackMenuValue.policy_benefits.ToString(),
                            Action = TrackActionValue.click_from_main_menu.ToString(),
                        }
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    FlagClick = true;
                }
            };
            StackBenefits.GestureRecognizers.Add(TapFuncBenefits);
            //กด E-Receipt
            var TapFuncElectronic = new TapGestureRecognizer();
            TapFuncElectronic.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, "DocElc");
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-เอกสารอิเล็กทรอนิกส์", "homepage"));
                    // This is the only menu tracking call in this file that sets Menu from a
                    // string literal ("e-document") instead of a TrackMenuValue member.
                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel()
                        {
                            Menu = "e-document",
                            Action = TrackActionValue.click_from_main_menu.ToString(),
                        }
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    FlagClick = true;
                }
            };
            StackElectronic.GestureRecognizers.Add(TapFuncElectronic);
            //กด EService
            var TapFuncEService = new TapGestureRecognizer();
            TapFuncEService.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, "EService");

                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-ขอเปลี่ยนข้อมูลกรมธรรม์", "homepage"));
                    // The change-policy-data tile is tracked as e_service once
                    // ShowNavigationLoginAsync has completed.
                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel()
                        {
                            Menu = TrackMenuValue.e_service.ToString(),
                            Action = TrackActionValue.click_from_main_menu.ToString(),
                        }
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    
                    FlagClick = true;
                }
            };
            StackEService.GestureRecognizers.Add(TapFuncEService);
            //กด รับ E-Receipt
            var TapFuncProfile = new TapGestureRecognizer();
            TapFuncProfile.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    // Opens WebViewLanding with the configured UrlEreceipt and a fixed second
                    // argument, with no login step. The tracking event for this tile uses
                    // TrackMenuValue.my_profile.
                    await Navigation.PushAsync(new WebViewLanding(publicClassApi.UrlEreceipt, "TokenLORNEVIAHappyLife"), false);
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-สมัครรับ e-Receipt/ e-Document", "homepage"));
                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel()
                        {
                            Menu = TrackMenuValue.my_profile.ToString(),
                            Action = TrackActionValue.click_from_main_menu.ToString(),
                        }
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    FlagClick = true;
                }
            };
            StackProfile.GestureRecognizers.Add(TapFuncProfile);

            //กด HealthCenter
            var TapFuncHealthCenter = new TapGestureRecognizer();
            TapFuncHealthCenter.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick == true)
                {
                    FlagClick = false;
                    // Unlike the other pushes, this one omits the animated argument, so the
                    // platform's default animation applies. It opens WebLanding on a fixed URL
                    // that carries campaign query parameters, and posts no EventTrackingModel.
                    await Navigation.PushAsync(new WebLanding("https://www.insurer.example/HealthCenter/th?utm_source=App&utm_medium=Happylife_Home&utm_campaign=Health_Platform"));
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-บริการด้านสุขภาพ", "homepage"));
                    FlagClick = true;
                }
            };
            StackHealthCenter.GestureRecognizers.Add(TapFuncHealthCenter);
            //กด Eloan
            var TapFuncE_Loan = new TapGestureRecognizer();
            TapFuncE_Loan.Tapped += async (sender, e) =>
            {
                //Check CheckConnect Internet
                if (!publicClassApi.CheckConnect())
                {
                    // Display Popup config not connect internet
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                if (FlagClick)
                {
                    FlagClick = false;
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, "Eloan");
                    // GetPolicy_Web runs after the login navigation has returned. Its result is
                    // not awaited here, so the Firebase and tracking calls below follow at once.
                    GetPolicy_Web();
                    eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-menu-กรมธรรม์ (E-Loan)", "homepage"));
                    // E-Loan is the one tile that uses the Eloan_Profile event with an
                    // EventEloanModel payload. Tags, nameId and Campaign are all sent as empty
                    // strings.
                    EventTrackingModel myEvent = new EventTrackingModel()
                    {
                        Event = TrackEventValue.Eloan_Profile.ToString(),
                        Tags = "",
                        FormFields = new EventEloanModel()
                        {
                            nameId = "",
                            Campaign = ""
                        }
                    };
                    publicClassApi.EventTrackingApiAsync(myEvent);
                    FlagClick = true;
                }
            };
            StackE_Loan.GestureRecognizers.Add(TapFuncE_Loan);
            // Click1 runs once here, after the menu tiles are wired and before the three lower
            // handlers are attached.
            Click1();
            //Call Center
            var TapFuncGD1 = new TapGestureRecognizer();
            // The three lower handlers are named methods rather than lambdas. Each is attached to
            // its grid (Gd1, Gd2, Gd3), and none checks connectivity before navigating.
            TapFuncGD1.Tapped += GD1_Tapped;
            Gd1.GestureRecognizers.Add(TapFuncGD1);
            //Live Chat
            var TapFuncGD2 = new TapGestureRecognizer();
            TapFuncGD2.Tapped += GD2_Tapped;
            Gd2.GestureRecognizers.Add(TapFuncGD2);
            //Emergency Call
            var TapFuncGD3 = new TapGestureRecognizer();
            TapFuncGD3.Tapped += GD3_Tapped;
            Gd3.GestureRecognizers.Add(TapFuncGD3);


        }
        //Layout Widget      
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The base layout runs first, so children are arranged before the width is recorded.
            base.LayoutChildren(x, y, width, height);

            // The width is stored only while the saved value is zero or less. For example, a saved
            // "0" and a layout width of 411 store "411". A later pass at 800 sees 411 > 0 and
            // leaves it. If the first pass reports 0, the check runs again on the next pass. Parse
            // and ToString both use the current culture, so the stored text reads back
            // consistently.
            if (double.Parse(WidthDevice.MyProperty) <= 0)
            {
                try
                {
                    WidthDevice.MyProperty = width.ToString();
                }
                catch
                {
                    //Not things to do
                }
            }
        }
        /// <summary>
        /// Asks the tutorial service for its list and opens the newest tutorial only when its
        /// version is higher than the one recorded in TutorialVersion.MyProperty. Any failure,
        /// whether a network error, bad JSON, a missing field or a non-numeric version, is
        /// swallowed and no tutorial appears.
        /// </summary>
        private async System.Threading.Tasks.Task GetTutorialAsync()
        {
            try
            {
                //Load data
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/Tutorial/GetTutorial", null);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // The JToken's text for a JSON boolean true is "True", so this accepts a true
                    // status. Anything else, including a string "true", skips the tutorial.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        List<TutorialModel> dts = JsonConvert.DeserializeObject<List<TutorialModel>>(jsonDoc["output"].ToString());
                        if (dts != null && dts.Any())
                        {
                            // Versions are sorted as integers, not strings. With "2", "10" and "3"
                            // the order is 2, 3, 10 and "10" is picked, where a string sort would
                            // pick "3". A version that int.Parse rejects throws here and ends in
                            // the catch.
                            TutorialModel last = dts.OrderBy(o => int.Parse(o.Version)).Last();
                            int result;
                            bool chk = int.TryParse(last.Version, out result);
                            if (chk)
                            {
                                // Example: last version 10 and stored TutorialVersion 3 gives 10 >
                                // 3, so TutorialLaunchPage is pushed with that model. When the
                                // stored value is 10 or more, nothing is shown.
                                if (int.Parse(last.Version) > TutorialVersion.MyProperty)
                                {
                                    await Navigation.PushAsync(new TutorialLaunchPage(last), false);
                                }
                            }
                        }
                    }
                }
            }
            catch{
                //Not things to do
            }
        }
        /// <summary>
        /// Asks the consent service for the terms site code and, if any returned consent entry has
        /// no status, replaces the whole app root with TermsLaunchPage for it.
        /// </summary>
        async System.Threading.Tasks.Task TermsApiAsync()
        {
            try
            {
                // Exactly one identity is sent. When UserId is blank the device id goes in AuthId
                // and NameId is null. When a user id exists it goes in NameId and AuthId is null.
                ConsentServiceRequestModel param = new ConsentServiceRequestModel()
                {
                    AppCode = "HAPPY_LIFE",
                    SiteCode = "HL_TermCon",
                    AuthId = String.IsNullOrWhiteSpace(UserId.MyProperty) ? DeviceId.MyProperty : null,
                    NameId = !String.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null,
                    ConsentCode = null
                };
                string jsonDocs = await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, "lornevia/ConsentService/GetSiteCode", param);
                // An empty or null reply ends the method without parsing, which leaves the current
                // page in place.
                if (jsonDocs != null && jsonDocs != "")
                {
                    JObject jsonDoc = JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            // An output matching this check is deserialized into a local and not
                            // used further. That path never shows the terms page.
                            if (jsonDoc["output"].Contains("ErrorMessage"))
                            {
                                ConsentServiceResponseModel dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            }
                            else if (!String.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                            {
                                // The list is stored in the ddt field rather than a local, so it
                                // remains on the page after this method returns.
                                ddt = JsonConvert.DeserializeObject<List<ConsentServiceResponseModel>>(jsonDoc["output"].ToString());
                                // Only the first entry's DataFile is checked. An empty list throws
                                // on ddt[0], the catch below absorbs it, and no page is shown.
                                if (ddt != null && ddt[0].DataFile != null)
                                {
                                    // Takes the first entry whose ConsentStatusFlag has no value.
                                    // If every entry has a value, dt is null and the app stays
                                    // where it is.
                                    var dt = ddt.Where(o => !o.ConsentStatusFlag.HasValue).FirstOrDefault();
                                    if (dt != null)
                                    {
                                        // MainPage is replaced rather than pushed, so the landing
                                        // page's navigation stack is discarded along with it.
                                        Application.Current.MainPage = new TermsLaunchPage(dt);
                                    }
                                }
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
        /// Refreshes tier data, then shows the tier bar with the customer name and tier logo only
        /// when a customer is logged in and IsShowCustomerTier agrees. Any exception hides the bar.
        /// </summary>
        async System.Threading.Tasks.Task ShowCustomerTier()
        {
            try
            {
                // The tier data is awaited before the checks below, so they read the refreshed
                // values.
                await Utility.GetDataCustomerTier(true);
                if (Utility.CheckCustomerLogin() && Utility.IsShowCustomerTier())
                {
                    LBCustomerName.Text = Utility.LabelCustomerTier_CustomerName();
                    ImageTierLogo.Source = Utility.ImageCustomerTier_TierName();
                    BarCustomerTier.IsVisible = true;
                }
                else
                {
                    BarCustomerTier.IsVisible = false;
                }
            }
            catch
            {
                BarCustomerTier.IsVisible = false;
            }
        }
        /// <summary>
        /// Fetches popup event data and shows PopupEvent only when a result came back and its
        /// EventCode passes IsNotNull. Errors are swallowed and no popup appears.
        /// </summary>
        async System.Threading.Tasks.Task ShowPopupEventInfo()
        {
            try
            {
                var result = await publicClassApi.GetDataPopupEventInfo();
                if (result != null && result.EventCode.IsNotNull())
                {
                    var popPage = new PopupEvent(result.EventCode, result.BannerUrl);
                    await Navigation.PushPopupAsync(popPage);
                }
            }
            catch { }
        }
        /// <summary>
        /// Pushes the Contact page, then sends the contact_us Firebase and tracking events, using
        /// the same FlagClick gate as the menu tiles.
        /// </summary>
        async void GD1_Tapped(object sender, EventArgs e)
        {
            if (FlagClick == true)
            {
                FlagClick = false;
                await Navigation.PushAsync(new Views.Contact.Contact(), false);
                eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-contact_us-ติดต่อเรา", "homepage"));
                EventTrackingModel myEvent = new EventTrackingModel()
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.contact_us.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString(),
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                FlagClick = true;

            }
        }

        /// <summary>
        /// Pushes SendMessage, then tracks it as send_message. The FlagClick gate prevents stacking
        /// duplicate pages from repeated taps.
        /// </summary>
        async void GD2_Tapped(object sender, EventArgs e)
        {
            if (FlagClick == true)
            {
                FlagClick = false;
                await Navigation.PushAsync(new SendMessage(), false);
                eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-contact_us-ส่งข้อความ", "homepage"));
                EventTrackingModel myEvent = new EventTrackingModel()
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.send_message.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString(),
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                FlagClick = true;
            }

        }
        /// <summary>
        /// Pushes the Emergency contact page and records only the Firebase event. No
        /// EventTrackingModel is posted.
        /// </summary>
        async void GD3_Tapped(object sender, EventArgs e)
        {
            if (FlagClick == true)
            {
                FlagClick = false;
                await Navigation.PushAsync(new Views.Contact.Emergency(), false);
                eventTracker.SendEvent("homepage", Utility.SetFirebaseAnalyticParam("click-contact_us-แจ้งเหตุฉุกเฉิน", "homepage"));
                FlagClick = true;
            }
        }
    }

}
