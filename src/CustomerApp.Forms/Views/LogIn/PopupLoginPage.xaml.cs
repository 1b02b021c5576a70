/*
 * Runs a login popup. It wires taps for back, cancel, the terms popup, the forgot-username and
 * forgot-password pages, sign-up and a password-visibility toggle. On the login tap it sends the
 * encrypted credentials to the service and routes the user by the reply. A shared FlagClick guard
 * ignores further taps while one tap's navigation is still running. The terms popup ticks the
 * CheckRole checkbox once the terms are passed, and login requires that tick. For customers of
 * type "C", the pending-verification and PIN checks decide between the PIN-entry and PIN-setup
 * popups; other customer types are sent to UserIsP.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using CustomerApp.Model;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;
using Newtonsoft.Json.Linq;
using CustomerApp.Controller;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Utilitys;

namespace CustomerApp.Views.LogIn
{
	public partial class PopupLoginPage : PopupPage
    {

        /// <summary>
        /// Analytics tracker taken from the DependencyService. Screen names, the user id and the
        /// sign-in and sign-up events all go through it.
        /// </summary>
        IEventTracker eventTracker;
        /// <summary>
        /// Kept in a field so that PopPage_Disappearing reads FlagPass from the same PopupCondition
        /// instance that was pushed.
        /// </summary>
        PopupCondition popPage;


        /// <summary>
        /// Name of the calling page. When it is empty, the back command also pops the page under
        /// this popup. It is passed on to the PIN popups.
        /// </summary>
        private string _NamePage = "";
        /// <summary>
        /// Set to false while a tap's async work runs and back to true afterwards, so overlapping
        /// taps on any wired control are ignored.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Mode from the constructor. A value of 0 gives the layered back behaviour and the PIN
        /// lookup. Any other value pops only this popup on back and opens PIN setup with mode 3
        /// after login.
        /// </summary>
        private int _Ty = 0;


        public PopupLoginPage (int Ty,string NamePage)
		{
            InitializeComponent();

            eventTracker = DependencyService.Get<IEventTracker>();

            _Ty = Ty;
            _NamePage = NamePage;
            // Builds the menu model that becomes the binding context and holds the BackCommand set
            // below.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PopupLoginPage", this,true,false,false);
            // Clears the stored login time each time this page is constructed.
            UserLoginTime.MyProperty = "";



            // The checkbox starts unticked. trgLogin_Tapped checks its FLAG before it sends any
            // request.
            ItemFavorite item = new ItemFavorite { FLAG = false, DESCRIPTION = "ยอมรับเงื่อนไขการใช้งาน" };
            CheckRole.ItemValue = item;

            TabMenuModel.BackCommand = new Command(async () =>
            {
                if (FlagClick == true)
                {
                    FlagClick = false;
                    // Example: with _Ty 0 and an empty _NamePage, the page under the popup is
                    // popped first and then every popup. With _Ty 0 and a name, only the popups
                    // are removed. With any other _Ty, only this popup is closed.
                    if (_Ty == 0)
                    {

                        if (_NamePage == "")
                        {
                            await Navigation.PopAsync(false);
                        }


                        await Navigation.PopAllPopupAsync();


                    }
                    else
                    {
                        await Navigation.PopPopupAsync();
                    }

                    FlagClick = true;
                }
            });

            // Clearing first makes the next line a fresh assignment of the binding context, even
            // if TabMenuModel was already set.
            ClearValue(BindingContextProperty);
            BindingContext = TabMenuModel;


            GridCancel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => {

                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        // Closes this popup and then returns the navigation stack to its root
                        // page.
                        await Navigation.PopPopupAsync();
                        await Navigation.PopToRootAsync();
                        FlagClick = true;
                    }
                }),
            });

            var Trg = new TapGestureRecognizer();
            Trg.Tapped += Trg_Tapped;
            ImgEyeIcon.GestureRecognizers.Add(Trg);

            var trgLogin = new TapGestureRecognizer();
            trgLogin.Tapped += trgLogin_Tapped;
            GdLogInClick.GestureRecognizers.Add(trgLogin);
            // Tapping the condition label shows the terms popup. Whether the terms were accepted
            // is read back later in PopPage_Disappearing.
            LbShowCondition.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        // A new condition popup is made on each tap, with its Disappearing event
                        // hooked so the checkbox updates when it closes.
                        popPage = new PopupCondition();
                        popPage.Disappearing += PopPage_Disappearing;

                        await Navigation.PushPopupAsync(popPage);

                        FlagClick = true;
                    }
                }),
            });

            forgotUserName.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => {

                    if (FlagClick == true)
                    {
                        FlagClick = false;

                        string stringUrl = "https://signup.example/register/home/Forgetusername";

                        // Opens the forgot-username web page inside a PopupRegister with an app
                        // code appended as a query parameter.
                        var popup = new PopupRegister("ลืมชื่อผู้ใช้งาน", (stringUrl + "?APP_CODE=HAPPY_LIFE"));
                        await Navigation.PushPopupAsync(popup);


                        EventTrackingModel myEvent = new EventTrackingModel()
                        {
                            Event = "Innovation-forgot-username"
                        };
                        // The tracking call is started and its task discarded, not awaited, so the
                        // tap completes without waiting for it.
                        _ = PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);

                        FlagClick = true;
                    }
                }),
            });
            forgotPassword.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => {

                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        string stringUrl = "https://signup.example/register/home/Forgetpassword";

                        // Same pattern as forgot-username: a PopupRegister with the app code
                        // query, followed by an untracked fire-and-forget event.
                        var popup = new PopupRegister("ลืมรหัสผ่านผู้ใช้งาน", (stringUrl + "?APP_CODE=HAPPY_LIFE"));
                        await Navigation.PushPopupAsync(popup);


                        EventTrackingModel myEvent = new EventTrackingModel()
                        {
                            Event = "Innovation-forgot-password"
                        };
                        _ = PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);

                        FlagClick = true;
                    }
                }),
            });

            BtnSumClaim.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => {
                    if (FlagClick == true)
                    {
                        FlagClick = false;

                        // Sends a sign_up analytics event before the sign-up popup opens,
                        // alongside the separate server-side tracking call further down.
                        eventTracker.SendEvent("sign_up", Utilitys.Utility.SetFirebaseAnalyticParam("click-initail_sign_up", "log_in"));
                        var stringUrl = "https://signup.example/register/individual/signup?APP_CODE=HAPPY_LIFE";

                        var popup = new PopupRegister("สมัครสมาชิก", stringUrl);
                        await Navigation.PushPopupAsync(popup);


                        EventTrackingModel myEvent = new EventTrackingModel()
                        {
                            Event = "Innovation-register"
                        };
                        _ = PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);

                        FlagClick = true;
                    }
                }),
            });
        }
        /// <summary>
        /// Runs whenever the condition popup closes. The checkbox is ticked only when that popup
        /// reports FlagPass; otherwise its state is left as it was.
        /// </summary>
        private void PopPage_Disappearing(object sender, EventArgs e)
        {
            if (popPage.FlagPass)
            {
                var ValCh = CheckRole.ItemValue as ItemFavorite;
                ItemFavorite item = ValCh as ItemFavorite;
                item.FLAG = true;
                // The same ItemFavorite instance is assigned again, so the property is cleared
                // first. Setting the same object back would otherwise not count as a change, and
                // the checkbox would not update.
                CheckRole.ClearValue(CustomerApp.Controls.CustomCheckBox.ItemValueProperty);
                CheckRole.ItemValue = item;
            }

        }
        /// <summary>
        /// Login handler. Each failure, such as unaccepted terms, empty fields or a bad reply, is
        /// thrown as an Exception, and its message is shown in the single alert in the catch. The
        /// loading indicator is hidden in finally on every path.
        /// </summary>
        private async void trgLogin_Tapped(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();
                var ValCh = CheckRole.ItemValue as ItemFavorite;

                // The terms must be accepted first; otherwise nothing is sent.
                if (ValCh.FLAG == true)
                {
                    if (EnUser.Text.IsNotNull() && EnPass.Text.IsNotNull())
                    {
                        // Username and password each pass through EncryptQueryString before they
                        // are sent, together with the device info.
                        var paramLogin = new
                        {
                            
                            username = publicClassApi.EncryptQueryString(EnUser.Text),
                            password = publicClassApi.EncryptQueryString(EnPass.Text),
                            deviceInfo = Utilitys.Utility.GetDeviceInfo()
                        };
                        

                        // Posts the login to the service and gets the reply back as a raw string.
                        var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, @"lornevia/Loginad/", paramLogin);

                        JObject jsonDoc;
                        // A reply that cannot be parsed as JSON is reported as a wrong username or
                        // password, not as a parse error.
                        try
                        {
                            jsonDoc = JObject.Parse(jsonDocs);
                        }
                        catch
                        {
                            throw new Exception("กรุณากรอก Username และ Password ของท่านให้ถูกต้อง");
                        }
                        
                        if (jsonDoc != null)
                        {
                            // Success needs both the outer status and the nested output's
                            // IsSuccess to read "True". The output field holds JSON text that is
                            // parsed a second time.
                            if (jsonDoc["status"].ToString() == "True")
                            {

                                JToken resource;
                                resource = JToken.Parse(jsonDoc["output"].ToString());
                               


                                if (resource["IsSuccess"].ToString() == "True")
                                {
                                    // CUSTOMER_TYPE can hold several types joined by '&'. The loop
                                    // stops at "C"; otherwise the last type wins. Example: "P&C"
                                    // gives "C", while "P&X" gives "X".
                                    string[] SprType = resource["Data"]["CUSTOMER_TYPE"].ToString().Split('&');
                                    foreach (var row in SprType)
                                    {
                                        if (row == "C")
                                        {
                                            UserType.MyProperty = "C";
                                            break;
                                        }
                                        else
                                        {
                                            UserType.MyProperty = row;
                                        }

                                    }
                                    if (UserType.MyProperty == "C")
                                    {
                                        string isNameId = "";
                                        if (resource["Data"] != null)
                                            isNameId = resource["Data"]["NAME_ID"].ToString();
                                        // A blank NAME_ID clears the session values and fails the
                                        // login with a service message.
                                        if (!string.IsNullOrWhiteSpace(resource["Data"]["NAME_ID"].ToString()))
                                        {
                                            var paramCusPending = new
                                            {
                                                nameID = @isNameId,
                                            };
                                            // Before any PIN step, the service is asked whether
                                            // this customer's verification is still pending.
                                            var checkCusPending = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, @"lornevia/GetCustVerPending/", paramCusPending);
                                            JObject CusPending = JObject.Parse(checkCusPending);

                                            if (CusPending["status"].ToString() != "True")
                                            {
                                                // DisplayAlert returns true for the first button and
                                                // false for the second, so false here means the user
                                                // chose to call.
                                                var answer = await DisplayAlert("แจ้งเตือน", CusPending["textError"].ToString(), "ตกลง", "โทร");

                                                if (!answer)
                                                {
                                                    // The call-center number comes from App. If it is
                                                    // empty, or if the dialer throws, an alert is shown
                                                    // instead of dialing.
                                                    var callCenter = App.callcenterPhoneNumber;
                                                    if (!string.IsNullOrEmpty(callCenter))
                                                    {
                                                        try
                                                        {
                                                            PhoneDialer.Open(callCenter);
                                                        }
                                                        catch (ArgumentNullException)
                                                        {
                                                            await DisplayAlert("แจ้งเตือน", "ไม่พบเบอร์ CALL CENTER ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-000-0000", "ตกลง"); //Number was null or white space
                                                        }
                                                        catch (FeatureNotSupportedException)
                                                        {
                                                            await DisplayAlert("แจ้งเตือน", "อุปกรณ์ของท่านไม่สามารถใช้การโทรได้ ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-000-0000", "ตกลง"); // Phone Dialer is not supported on this device.
                                                        }
                                                        catch (Exception)
                                                        {
                                                            await DisplayAlert("แจ้งเตือน", "ระบบขัดข้อง ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-000-0000", "ตกลง"); // Other error has occurred.
                                                        }
                                                    }
                                                    else
                                                    {
                                                        await DisplayAlert("แจ้งเตือน", "ไม่พบเบอร์ CALL CENTER ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-000-0000", "ตกลง"); //Number was null or white space
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // With _Ty 0 the stored PIN state picks the next
                                                // popup. Other modes skip that lookup and go
                                                // straight to PIN setup in mode 3.
                                                if (_Ty == 0)
                                                {
                                                    var paramHasPin = new
                                                    {
                                                        nameID = isNameId
                                                    };
                                                    var jsonDocsHasPin = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, @"lornevia/ThisUserHasPin/", paramHasPin);
                                                    JObject jsonDocHasPin = JObject.Parse(jsonDocsHasPin);
                                                    if (jsonDocHasPin != null)
                                                    {
                                                        if (jsonDocHasPin["status"].ToString() == "True")
                                                        {
                                                            JToken resourceHasPin;
                                                            resourceHasPin = JToken.Parse(jsonDocHasPin["output"].ToString());
                                                            if (resourceHasPin["IsSuccess"].ToString() == "True")
                                                            {
                                                                // Data "True" means a PIN already exists. In that
                                                                // case the user id is stored, tier data is loaded,
                                                                // notification setup runs with an extra Android-only
                                                                // step, the device is registered for push, and the
                                                                // PIN-entry popup opens.
                                                                if (resourceHasPin["Data"].ToString() == "True")
                                                                {
                                                                    UserId.MyProperty = isNameId;
                                                                    // GetDataCustomerTier is awaited here so the tier
                                                                    // data load completes before the PIN popup is
                                                                    // pushed.
                                                                    await Utility.GetDataCustomerTier(true);
                                                                    if (Device.RuntimePlatform == "Android")
                                                                    {
                                                                        DependencyService.Get<IStartNotiConfig>().StartNotiConfig();
                                                                    }
                                                                    await FirebasePushNotification.RegisterDevice();
                                                                    eventTracker.SetEventUserID(isNameId);
                                                                    eventTracker.SetUserProperty("name_id", isNameId);
                                                                    eventTracker.SendEvent("sign_in", Utilitys.Utility.SetFirebaseAnalyticParam("sign_in_completed", "homepage", null, null, null, null, null, "sign_in"));
                                                                    await Navigation.PushPopupAsync(new PopupLoginPin(1, _NamePage), false);
                                                                }
                                                                else
                                                                {
                                                                    // No PIN yet: the event is tracked with sign_up as
                                                                    // its last parameter, and the user goes to PIN setup
                                                                    // in mode 1.
                                                                    eventTracker.SetEventUserID(isNameId);
                                                                    eventTracker.SetUserProperty("name_id", isNameId);
                                                                    eventTracker.SendEvent("sign_in", Utilitys.Utility.SetFirebaseAnalyticParam("sign_in_completed", "homepage", null, null, null, null, null, "sign_up"));
                                                                    await Navigation.PushPopupAsync(new PopupLoginSettingPin(1, _NamePage, @isNameId, ""), false);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                // An unsuccessful PIN lookup is treated like a
                                                                // missing PIN and leads to PIN setup.
                                                                eventTracker.SetEventUserID(isNameId);
                                                                eventTracker.SetUserProperty("name_id", isNameId);
                                                                eventTracker.SendEvent("sign_in", Utilitys.Utility.SetFirebaseAnalyticParam("sign_in_completed", "homepage", null, null, null, null, null, "sign_up"));
                                                                await Navigation.PushPopupAsync(new PopupLoginSettingPin(1, _NamePage, @isNameId, ""), false);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A failed status on the PIN lookup stops the login
                                                            // with a service-unavailable message.
                                                            throw new Exception("ไม่สามารถเชื่อมต่อ Service ได้ กรุณาลองใหม่ภายหลัง");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        throw new Exception("ไม่สามารถเชื่อมต่อ Service ได้ กรุณาลองใหม่ภายหลัง");
                                                    }
                                                }
                                                else
                                                {
                                                    eventTracker.SetEventUserID(isNameId);
                                                    eventTracker.SetUserProperty("name_id", isNameId);
                                                    eventTracker.SendEvent("sign_in", Utilitys.Utility.SetFirebaseAnalyticParam("sign_in_completed", "homepage", null, null, null, null, null, "sign_in"));
                                                    // Modes other than 0 log the user in for analytics
                                                    // and open PIN setup with mode 3, without asking
                                                    // whether a PIN exists.
                                                    await Navigation.PushPopupAsync(new PopupLoginSettingPin(3, _NamePage, @isNameId, ""), false);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            UserId.MyProperty = "";
                                            UserLoginTime.MyProperty = "";
                                            throw new Exception("ไม่สามารถเชื่อมต่อ Service ได้ กรุณาลองใหม่ภายหลัง");
                                        }
                                    }
                                    else
                                    {
                                        // Users whose type is not "C" get no session. The ids are
                                        // cleared, the page under the popup is replaced by
                                        // UserIsP, and all popups are closed.
                                        UserId.MyProperty = "";
                                        UserLoginTime.MyProperty = "";
                                        await Navigation.PopAsync(false);
                                        await Navigation.PushAsync(new UserIsP(), false);
                                        await Navigation.PopAllPopupAsync();
                                    }


                                }
                                else
                                {
                                    throw new Exception("กรุณากรอก Username และ Password ของท่านให้ถูกต้อง");
                                }
                            }
                            else
                            {
                                throw new Exception("กรุณากรอก Username และ Password ของท่านให้ถูกต้อง");
                            }


                        }
                        else
                        {
                            throw new Exception("กรุณากรอก Username และ Password ของท่านให้ถูกต้อง");
                        }

                    }
                    else
                    {
                        throw new Exception("กรุณากรอก Username และ Password ของท่าน");
                    }
                }
                else
                {
                    throw new Exception("กรุณายอมรับเงื่อนไขการใช้งาน" + Environment.NewLine + "ก่อน Login เข้าสู่ระบบ");
                }


            }
            catch (Exception ex)
            {
                // The single place where login errors reach the user. The alert shows whichever
                // message was thrown above.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs even after an error or an early throw, so the loading popup never stays on
                // screen.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Each tap on the eye icon flips the password field between hidden and visible text.
        /// </summary>
        private void Trg_Tapped(object sender, EventArgs e)
        {
            EnPass.IsPassword = !EnPass.IsPassword;
        }


        /// <summary>
        /// Records the screen name. If CheckConnect reports no connection, the no-internet popup is
        /// pushed on top.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            eventTracker.SetScreenName("log_in", null);

            if (!publicClassApi.CheckConnect())
            {
                await PopupExtension.PushPopup(new PopUpInternetPage());
            }
        }
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }
        protected override bool OnBackgroundClicked()
        {
            // Return false if you want to disable Close popup page for background clicking
            return false;
        }
    }


}
