/*
 * Implements a six-digit PIN unlock popup that can also unlock with fingerprint or face scanning
 * when biometric login is turned on. Digit taps append to the pin field through InitialPasscode,
 * and PasscodeCount lights one dot per digit. At six digits it posts the encrypted PIN to the
 * CheckUserpin service, then checks for a pending verification and for consent records before
 * choosing where to navigate. VerifyIdentity follows the same pending-check and routing path after
 * a successful biometric scan, but skips the PIN call and the consent check. Both paths force a
 * logout and reopen the login popup when the account is pending or not found, and the shared
 * FlagClick and FlagCall flags gate taps and requests.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CustomerApp.Controller;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using System.Timers;

namespace CustomerApp.Views.LogIn
{
    public partial class PopupLoginPin : PopupPage
    {
        /// <summary>
        /// Set to false while a tap handler or the back command runs, so the handler body is
        /// skipped for other taps until it is set back to true.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Ensures only one CheckUserpin request is in flight. PasscodeCount clears it before the
        /// call, and the finally block sets it back whatever the outcome.
        /// </summary>
        private bool FlagCall = true;
        /// <summary>
        /// Holds the digits entered so far. Digit taps append to it, the delete tap removes the
        /// last character, and a rejected PIN clears it.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Names the page to route to after a successful unlock. The empty string, "NotiNews" and
        /// "BioSettting" each take their own branch in the back command and in the login routing.
        /// </summary>
        private string _NamePage = "";
        /// <summary>
        /// Ty selects the back behaviour: 0 pops the hosting page or the popup stack, and any other
        /// value closes only this popup. NamePage is kept in _NamePage for routing after unlock.
        /// </summary>
        public PopupLoginPin(int Ty, string NamePage)
        {
            InitializeComponent();
            _NamePage = NamePage;

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "LoginPin", this);

            // When biometrics are currently off and the popup was opened from "BioSettting", the
            // PIN only confirms turning biometrics on. The home button and the create and forget
            // links are hidden so the user can only enter the PIN or go back.
            if (!PublicClass.BiometricAuth.MyProperty && _NamePage == "BioSettting")
            {
                TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "LoginPin", this);
                TabMenuModel.ShowHomeBtn = false;
                BtnCreateNewPin.IsVisible = false;
                BtnForgetPin.IsVisible = false;
            }

            // All six dots share the same glyph from the start. Only their TextColor changes
            // later, to show how many digits have been entered.
            Pin1.Text = "●";
            Pin2.Text = "●";
            Pin3.Text = "●";
            Pin4.Text = "●";
            Pin5.Text = "●";
            Pin6.Text = "●";

            TabMenuModel.BackCommand = new Command(async () =>
            {
                // FlagClick is cleared here and restored at the end, so a second back tap while
                // the navigation awaits is ignored.
                if (FlagClick)
                {
                    FlagClick = false;

                    if (Ty == 0)
                    {
                        // With no target page, the page under this popup is popped. For
                        // "BioSettting" with biometrics off, the setting stays false and a
                        // PageSetting is inserted beneath the current top page before the pop, so
                        // the user lands on settings.
                        if (_NamePage == "")
                        {
                            await Navigation.PopAsync(false);
                        }
                        else
                        {
                            if (!PublicClass.BiometricAuth.MyProperty && _NamePage == "BioSettting")
                            {
                                PublicClass.BiometricAuth.MyProperty = false;
                                Navigation.InsertPageBefore(new PageSetting(), Navigation.NavigationStack.Last());
                                await Navigation.PopAsync(false);
                            }
                        }
                        // Any popups still open, including this one, are closed without animation.
                        // The guard skips the call when the popup stack is already empty.
                        if (PopupNavigation.Instance.PopupStack.Count > 0) await Navigation.PopAllPopupAsync(false);
                    }
                    else
                    {
                        // For a non-zero Ty only this popup is closed, animated, and the page
                        // beneath it stays where it was.
                        await Navigation.PopPopupAsync(true);
                    }

                    FlagClick = true;
                }
               
            });

            // Setting null first means assigning TabMenuModel is a real change, so the bindings
            // re-evaluate even if the same model instance was already the context.
            BindingContext = null;
            BindingContext = TabMenuModel;
            InitialPasscode();

            // The create and forget links are wired through tap recognizers to the two click
            // handlers at the end of the class.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += ButtonCreateNewPasscode_Clicked;
            BtnCreateNewPin.GestureRecognizers.Add(tap);

            TapGestureRecognizer tap2 = new TapGestureRecognizer();
            tap2.Tapped += ButtonForgetPasscode_Clicked;
            BtnForgetPin.GestureRecognizers.Add(tap2);
        }

        /// <summary>
        /// Runs on every appearance. Without a connection it only pushes the internet popup. With
        /// one, and with biometrics on and not in the "BioSettting" flow, it prompts for a scan at
        /// once.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                if (PublicClass.BiometricAuth.MyProperty && _NamePage != "BioSettting") 
                {
                    // The biometric button is shown and the scan starts right away. The tap
                    // recognizer added afterwards lets the user retry after cancelling, and any
                    // exception from the retry shows the unavailable alert.
                    IdentAuth.IsVisible = true;
                    await VerifyIdentity();
                    IdentAuth.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            try
                            {
                                await VerifyIdentity();
                            }
                            catch
                            {
                                await DisplayAlert("Alert", "ระบบสแกนลายนิ้วมือ/ใบหน้า ไม่สามารถใช้งานได้", "ตกลง");
                            }

                        })
                    });
                }
            }
        }


        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Hides the loading overlay, so a spinner left over from an unfinished PIN check does
            // not stay over the next screen.
            await Utilitys.Extensions.PopupExtension.HideLoading();
        }

        /// <summary>
        /// Wires the ten digit keys and the delete key. Each digit key appends its own character
        /// and then calls PasscodeCount to recolour the dots and, at six digits, submit the PIN.
        /// </summary>
        private void InitialPasscode()
        {
            x0.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The flag is cleared and restored around synchronous code, so it only blocks
                    // re-entry during this body. PasscodeCount is async void and is not awaited,
                    // so the flag is already restored while a PIN check runs.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "0";
                        PasscodeCount();
                        FlagClick = true;

                    }

                })

            });

            x1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "1";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            x2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "2";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            x3.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "3";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            x4.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "4";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            x5.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "5";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            x6.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "6";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            x7.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "7";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            x8.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "8";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            x9.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        pin += "9";
                        PasscodeCount();
                        FlagClick = true;
                    }

                })
            });

            // Delete works on the length after removal: a length of n greys dot n+1. For example,
            // pin "123" becomes "12", so Pin3 turns grey, and PasscodeCount then recolours Pin2,
            // which is already highlighted. Nothing happens when pin is empty.
            DeletePin.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (pin.Length > 0)
                    {
                        pin = pin.Remove(pin.Length - 1);
                        if (pin.Length == 0)
                        {
                            Pin1.TextColor = Color.LightGray;
                        }
                        if (pin.Length == 1)
                        {
                            Pin2.TextColor = Color.LightGray;
                        }
                        if (pin.Length == 2)
                        {
                            Pin3.TextColor = Color.LightGray;
                        }
                        if (pin.Length == 3)
                        {
                            Pin4.TextColor = Color.LightGray;
                        }
                        if (pin.Length == 4)
                        {
                            Pin5.TextColor = Color.LightGray;
                        }
                        if (pin.Length == 5)
                        {
                            Pin6.TextColor = Color.LightGray;
                        }
                        PasscodeCount();
                    }

                })
            });
        }

        /// <summary>
        /// Colours the dot whose position equals pin.Length using the hex highlight value. Only
        /// length 6 with FlagCall set triggers the server check. When called with an empty pin it
        /// only clears the failure label at the end.
        /// </summary>
        private async void PasscodeCount()
        {
            if (pin.Length == 1)
            {
                Pin1.TextColor = Color.FromHex("#1263AE");
            }
            if (pin.Length == 2)
            {
                Pin2.TextColor = Color.FromHex("#1263AE");
            }
            if (pin.Length == 3)
            {
                Pin3.TextColor = Color.FromHex("#1263AE");
            }
            if (pin.Length == 4)
            {
                Pin4.TextColor = Color.FromHex("#1263AE");
            }
            if (pin.Length == 5)
            {
                Pin5.TextColor = Color.FromHex("#1263AE");
            }
            if (pin.Length == 6)
            {
                Pin6.TextColor = Color.FromHex("#1263AE");

                if (FlagCall)
                {
                    // The loading overlay is shown before FlagCall is cleared, and the finally
                    // block hides it again on every exit from the try, including the early return
                    // for a pending account.
                    await Utilitys.Extensions.PopupExtension.ShowLoading();
                    FlagCall = false;
                    try
                    {
                        // The PIN is sent encrypted with EncryptQueryString, together with the
                        // current accessToken from UserId and the device info.
                        var checkPin = new CheckPin
                        {
                            pin_password = publicClassApi.EncryptQueryString(pin),
                            accessToken = UserId.MyProperty,
                            DeviceInfo = Utilitys.Utility.GetDeviceInfo()
                        };
                        string checkUserPin = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/CheckUserpin/", checkPin);
                        // The response is checked in two layers. The outer status must equal the
                        // string "True", and output holds a JSON string that is parsed again to
                        // read IsSuccess, UserStatusCode, ErrorMessage and Data.
                        var FUserPin = JObject.Parse(checkUserPin);
                        if (FUserPin != null)
                        {
                            if (FUserPin["status"].ToString() == "True")
                            {
                                var obj_FUserPin = JToken.Parse(FUserPin["output"].ToString());

                                if (obj_FUserPin["IsSuccess"].ToString() == "True")
                                {
                                    // The tier fetch is started without being awaited, so it runs
                                    // while the checks below continue. Its result is not read
                                    // here.
                                    var task_GetDataCustomerTier = Utility.GetDataCustomerTier(false);

                                    // On success, Data replaces the stored UserId. Every call
                                    // after this, including the pending and consent checks, sends
                                    // the new value as accessToken. The login time is stored as
                                    // UTC ticks in a string.
                                    PublicClass.UserId.MyProperty = obj_FUserPin["Data"].ToString();
                                    PublicClass.UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();

                                    var getCusPending = new { accessToken = UserId.MyProperty };
                                    //check case check has VerPending
                                    string checkCusPending = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetCustVerPending/", getCusPending);
                                    var CusPending = JObject.Parse(checkCusPending);
                                    // Any status other than "True" means the account has a pending
                                    // verification. The alert's first button only closes it, and
                                    // the second button, for which DisplayAlert returns false,
                                    // tries to dial the call-center number.
                                    if (CusPending["status"].ToString() != "True")
                                    {
                                        bool answer = await DisplayAlert("แจ้งเตือน", CusPending["textError"].ToString(), "ตกลง", "โทร");

                                        if (!answer)
                                        {
                                            string callCenter = App.callcenterPhoneNumber;
                                            if(!string.IsNullOrEmpty(callCenter))
                                            {
                                                // Each dialer failure gets its own alert text: a
                                                // null-number error, an unsupported device and any
                                                // other exception. An empty configured number also
                                                // shows the missing-number alert.
                                                try
                                                {
                                                    PhoneDialer.Open(callCenter);
                                                }
                                                catch (ArgumentNullException ex)
                                                {
                                                    await DisplayAlert("แจ้งเตือน", "ไม่พบเบอร์ CALL CENTER ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-555-0100", "ตกลง");
                                                }
                                                catch (FeatureNotSupportedException ex)
                                                {
                                                    await DisplayAlert("แจ้งเตือน", "อุปกรณ์ของท่านไม่สามารถใช้การโทรได้ ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-555-0100", "ตกลง");
                                                }
                                                catch (Exception ex)
                                                {
                                                    await DisplayAlert("แจ้งเตือน", "ระบบขัดข้อง ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-555-0100", "ตกลง");
                                                }

                                            }
                                            else
                                            {
                                                await DisplayAlert("แจ้งเตือน", "ไม่พบเบอร์ CALL CENTER ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-555-0100", "ตกลง");
                                            }

                                        }

                                        // The forced logout runs in a fixed order: stop the
                                        // Android notification config, unregister the device from
                                        // push, run ForceLogOutFunc, resubscribe to the topic and
                                        // refresh the badge. The login popup is then pushed before
                                        // the current page is popped.
                                        if (Device.RuntimePlatform == "Android")
                                        {
                                            DependencyService.Get<IStartNotiConfig>().StopNotiConfig();
                                        }

                                        await FirebasePushNotification.UnregisterDevice();

                                        ForceLogOut.ForceLogOutFunc();

                                        FirebasePushNotification.SubScribeMASTopic();

                                        MainControl.ChangeBadge();

                                        PopupLoginPage Nav = new PopupLoginPage(0, "NewMenuPage2");
                                        await Navigation.PushPopupAsync(Nav);

                                        await Navigation.PopAsync(false);
                                        // Returning here skips the consent check. The finally
                                        // block still hides the loading overlay and resets
                                        // FlagCall.
                                        return;

                                    }

                                    var paramCusYYY = new { accessToken = PublicClass.UserId.MyProperty };
                                    string checkConsentInfo = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetCustomerConsentInfo/", paramCusYYY);
                                    var CusYYY = JObject.Parse(checkConsentInfo);
                                    // Consent records are read only when status equals "True".
                                    // When status is anything else, routing falls through to the
                                    // else branch, which behaves like the no-pending-consent case.
                                    if (CusYYY != null && CusYYY["status"].ToString() == "True")
                                    {
                                        //check case by status api
                                        if (CusYYY["status"].ToString() == "True")
                                        {
                                            var obj_CusYYY = JToken.Parse(CusYYY["output"].ToString());
                                            if (obj_CusYYY != null)
                                            {
                                                var consentFeed = new List<ConsentModel>();
                                                consentFeed = JsonConvert.DeserializeObject<List<ConsentModel>>(CusYYY["output"].ToString());

                                                var flagConsentFeed = "";
                                                // The flag becomes "Y" if at least one record has
                                                // FLAG "N". For example, records with FLAG values Y,
                                                // N and Y give "Y", and an empty list leaves it
                                                // empty.
                                                foreach (var consent in consentFeed)
                                                {
                                                    if (consent.FLAG == "N")
                                                    {
                                                        flagConsentFeed = "Y";
                                                    }
                                                }

                                                // With a consent still open, routing ignores ExFlag
                                                // and does not turn biometrics on. It only closes
                                                // popups, closes this popup for "NotiNews", or hands
                                                // _NamePage to ShowNavigationLoginAsync.
                                                if (flagConsentFeed == "Y")
                                                {
                                                    if (_NamePage != "")
                                                    {
                                                        if (_NamePage == "NotiNews")
                                                        {
                                                            await Navigation.PopPopupAsync(false);
                                                        }
                                                        else
                                                        {
                                                            FunctionLogin function = new FunctionLogin();
                                                            await function.ShowNavigationLoginAsync(Navigation, _NamePage);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (PopupNavigation.Instance.PopupStack.Count > 0) await Navigation.PopAllPopupAsync(false);
                                                    }

                                                }
                                                else
                                                {
                                                    // When ExFlag is "1", it is reset to "0" before
                                                    // navigating, so the redirect to "SettingPage"
                                                    // happens once and later unlocks use the normal
                                                    // routing.
                                                    if (PublicClass.ExFlag.MyProperty == "1")
                                                    {
                                                        PublicClass.ExFlag.MyProperty = "0";
                                                        await Navigation.PopAllPopupAsync(false);

                                                        FunctionLogin function = new FunctionLogin();
                                                        await function.ShowNavigationLoginAsync(Navigation, "SettingPage");

                                                    }
                                                    else
                                                    {
                                                        if (_NamePage != "")
                                                        {
                                                            if (_NamePage == "NotiNews")
                                                            {
                                                                await Navigation.PopPopupAsync(false);
                                                            }
                                                            else
                                                            {
                                                                // Completing the PIN in the "BioSettting" flow is
                                                                // what turns biometric login on. The setting is
                                                                // changed only when it was off.
                                                                if (!PublicClass.BiometricAuth.MyProperty && _NamePage == "BioSettting") PublicClass.BiometricAuth.MyProperty = true;
                                                                FunctionLogin function = new FunctionLogin();
                                                                await function.ShowNavigationLoginAsync(Navigation, _NamePage);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (PopupNavigation.Instance.PopupStack.Count > 0) await Navigation.PopAllPopupAsync(false);
                                                        }

                                                    }

                                                }

                                            }

                                        }

                                    }
                                    else
                                    {
                                        // Mirrors the routing above for when consent info is
                                        // missing or its status is not "True": ExFlag first, then
                                        // the target page or the popup stack.
                                        if (PublicClass.ExFlag.MyProperty == "1")
                                        {
                                            PublicClass.ExFlag.MyProperty = "0";
                                            await Navigation.PopAllPopupAsync(false);

                                            FunctionLogin function = new FunctionLogin();
                                            await function.ShowNavigationLoginAsync(Navigation, "SettingPage");
                                        }
                                        else
                                        {
                                            if (_NamePage != "")
                                            {
                                                if (_NamePage == "NotiNews")
                                                {
                                                    await Navigation.PopPopupAsync(false);
                                                }
                                                else
                                                {
                                                    if (!PublicClass.BiometricAuth.MyProperty && _NamePage == "BioSettting") PublicClass.BiometricAuth.MyProperty = true;
                                                    FunctionLogin function = new FunctionLogin();
                                                    await function.ShowNavigationLoginAsync(Navigation, _NamePage);
                                                }
                                            }
                                            else
                                            {
                                                if (PopupNavigation.Instance.PopupStack.Count > 0) await Navigation.PopAllPopupAsync(false);
                                            }

                                        }
                                    }

                                }
                                else if (obj_FUserPin["UserStatusCode"].ToString() == "NF")
                                {
                                    await DisplayAlert("แจ้งเตือน", obj_FUserPin["ErrorMessage"].ToString(), "ตกลง");

                                    if (Device.RuntimePlatform == "Android")
                                        DependencyService.Get<IStartNotiConfig>().StopNotiConfig();

                                    await FirebasePushNotification.UnregisterDevice();

                                    ForceLogOut.ForceLogOutFunc();

                                    FirebasePushNotification.SubScribeMASTopic();

                                    MainControl.ChangeBadge();

                                    PopupLoginPage Nav = new PopupLoginPage(0, "NewMenuPage2");
                                    await Navigation.PushPopupAsync(Nav);
                                    await Navigation.PopAsync(false);
                                }
                                else
                                {
                                    // Any other failure is a wrong PIN. Removing Length - 6
                                    // characters from a six-character pin leaves it empty, and all
                                    // dots turn grey. The nested PasscodeCount call then matches
                                    // no length and only sets the label transparent, which is why
                                    // the label is set to red after it.
                                    if (pin.Length > 0)
                                    {
                                        pin = pin.Remove(pin.Length - 6);
                                        Pin1.TextColor = Color.LightGray;
                                        Pin2.TextColor = Color.LightGray;
                                        Pin3.TextColor = Color.LightGray;
                                        Pin4.TextColor = Color.LightGray;
                                        Pin5.TextColor = Color.LightGray;
                                        Pin6.TextColor = Color.LightGray;
                                        PasscodeCount();
                                    }

                                    // The failure label stays red only while the alert is awaited.
                                    // The statement after the if block sets it back to transparent
                                    // once this call resumes.
                                    LbFailPin.TextColor = Color.Red;
                                    await DisplayAlert("แจ้งเตือน", obj_FUserPin["ErrorMessage"].ToString(), "OK");
                                    FlagCall = true;
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LbFailPin.TextColor = Color.Red;
                        await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                    }
                    finally
                    {
                        await Utilitys.Extensions.PopupExtension.HideLoading();
                        FlagCall = true;
                    }
                }
            }
            // Runs on every call, so after each digit or delete the failure label is hidden, and
            // after a failed check it is hidden once the alert closes.
            LbFailPin.TextColor = Color.Transparent;
        }

        /// <summary>
        /// Unlocks with the device's fingerprint or face scan instead of the PIN. No CheckUserpin
        /// call is made, so the pending check uses the UserId already stored. A failed or cancelled
        /// scan leaves the page unchanged, and the user can retry or type the PIN.
        /// </summary>
        private async Task VerifyIdentity()
        {
            try
            {
                // Passing false to IsAvailableAsync asks only about biometric authentication. When
                // it is unavailable, the same alert as the catch block is shown.
                var isFingerprintAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);

                if (isFingerprintAvailable)
                {
                    var conf = new AuthenticationRequestConfiguration("Verify your identity.", "Because without it you can't have access")
                    {
                        CancelTitle = "Cancel",
                        FallbackTitle = ""
                    };
                    FingerprintAuthenticationResult authResult = await CrossFingerprint.Current.AuthenticateAsync(conf);

                    if (authResult.Authenticated)
                    {
                        //check case check has VerPending
                        var paramCusPending = new { accessToken = PublicClass.UserId.MyProperty };
                        string checkCusPending = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetCustVerPending/", paramCusPending);
                        var CusPending = JObject.Parse(checkCusPending);
                        // A status other than "True" runs the same call-center prompt and forced
                        // logout sequence as the PIN path, ending with the login popup pushed and
                        // the current page popped.
                        if (CusPending["status"].ToString() != "True")
                        {
                            //login case cver pending
                            bool answer = await DisplayAlert("แจ้งเตือน", CusPending["textError"].ToString(), "ตกลง", "โทร");
                            if (!answer)
                            {
                                string callCenter = App.callcenterPhoneNumber;
                                if (!string.IsNullOrEmpty(callCenter))
                                {
                                    try
                                    {
                                        PhoneDialer.Open(callCenter);
                                    }
                                    catch (ArgumentNullException ex)
                                    {
                                        await DisplayAlert("แจ้งเตือน", "ไม่พบเบอร์ CALL CENTER ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-555-0100", "ตกลง");
                                    }
                                    catch (FeatureNotSupportedException ex)
                                    {
                                        await DisplayAlert("แจ้งเตือน", "อุปกรณ์ของท่านไม่สามารถใช้การโทรได้ ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-555-0100", "ตกลง");
                                    }
                                    catch (Exception ex)
                                    {
                                        await DisplayAlert("แจ้งเตือน", "ระบบขัดข้อง ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-555-0100", "ตกลง");
                                    }

                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบเบอร์ CALL CENTER ขออภัยในความไม่สะดวก กรุณาติดต่อ CALL CENTER โทร 02-555-0100", "ตกลง");
                                }

                            }
                            if (Device.RuntimePlatform == "Android")
                            {
                                DependencyService.Get<IStartNotiConfig>().StopNotiConfig();
                            }

                            await FirebasePushNotification.UnregisterDevice();

                            ForceLogOut.ForceLogOutFunc();

                            FirebasePushNotification.SubScribeMASTopic();

                            MainControl.ChangeBadge();

                            PopupLoginPage Nav = new PopupLoginPage(0, "NewMenuPage2");
                            await Navigation.PushPopupAsync(Nav);

                            await Navigation.PopAsync(false);
                        }
                        else
                        {
                            //set LoginTime
                            PublicClass.UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();

                            //login not case cver pending
                            if (_NamePage != "")
                            {
                                if (_NamePage == "NotiNews")
                                {
                                    await Navigation.PopPopupAsync(false);
                                }
                                else
                                {
                                    if (!PublicClass.BiometricAuth.MyProperty && _NamePage == "BioSettting") PublicClass.BiometricAuth.MyProperty = true;
                                    FunctionLogin function = new FunctionLogin();
                                    await function.ShowNavigationLoginAsync(Navigation, _NamePage);
                                }
                            }
                            else
                            {
                                if (PopupNavigation.Instance.PopupStack.Count > 0) await Navigation.PopAllPopupAsync(false);
                            }
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "ระบบสแกนลายนิ้วมือ/ใบหน้า ไม่สามารถใช้งานได้", "ตกลง");
                }
            }
            catch
            {
                await DisplayAlert("Alert", "ระบบสแกนลายนิ้วมือ/ใบหน้า ไม่สามารถใช้งานได้", "ตกลง");
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it, so the PIN or the
        /// back button is the only way out.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }

        /// <summary>
        /// Opens the PIN-setting popup with mode 2 and the same target page, without animation, on
        /// top of this popup. Any exception is shown as an alert.
        /// </summary>
        private async void ButtonCreateNewPasscode_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushPopupAsync(new PopupLoginSettingPin(2, _NamePage, "", ""), false);
            }
            catch (Exception inEx)
            {
                await DisplayAlert("แจ้งเตือน", inEx.Message, "OK");
            }
        }

        /// <summary>
        /// Opens the full login popup with mode 1 and the same target page, then sends a forgot-PIN
        /// tracking event. The tracking call is made without awaiting it.
        /// </summary>
        private async void ButtonForgetPasscode_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushPopupAsync(new PopupLoginPage(1, _NamePage), false);

                EventTrackingModel myEvent = new EventTrackingModel
                {
                    Event = "Innovation-forgot-pin",
                };
                publicClassApi.EventTrackingApiAsync(myEvent);

            }
            catch (Exception inEx)
            {
                await DisplayAlert("แจ้งเตือน", inEx.Message, "OK");
            }

        }
    }
}
