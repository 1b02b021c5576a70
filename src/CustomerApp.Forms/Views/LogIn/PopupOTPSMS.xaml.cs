/*
 * Popup page that sends an SMS one-time code to the signed-in customer's phone, collects the code
 * from an on-screen keypad and checks it with the service. The constructor starts RefeshData
 * without awaiting it; RefeshData looks up the customer's phone and name, fills paramsSendOTP and
 * calls SendOTPFunctionAsync. A successful send stores the phone and returned Ref in
 * paramVerifyOtp, which the confirm tap completes with the typed code and passes to
 * VerifyOTPFunctionAsync. The result leaves the popup through the Flag of the OTPFlag given to the
 * constructor, and every tap handler shares the FlagClick guard.
 */
using System;
using System.Threading.Tasks;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.LogIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupOTPSMS : PopupPage
    {
        /// <summary>
        /// OTPFlag passed in by the caller; its Flag is set true after a successful verification
        /// and false when the user goes back.
        /// </summary>
        OTPFlag _optFlag;
        /// <summary>
        /// Plain-text send request built in RefeshData and reused by every resend tap; its
        /// PhoneNumber also feeds the masked label and the verify request.
        /// </summary>
        SEND_OTP_MODEL paramsSendOTP;
        /// <summary>
        /// Stays null until a send succeeds; each successful send replaces it, so only the latest
        /// Ref is ever verified.
        /// </summary>
        Verify_OTP_MODEL paramVerifyOtp;
        /// <summary>
        /// Guard shared by the back command and all tap handlers: a handler runs only while it is
        /// true, clears it while working and sets it back, so overlapping taps are ignored.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Mirror of EntryPin.Text, refreshed after every keypad change; this is the value sent as
        /// the OTP.
        /// </summary>
        string _otpStr = "";

        public PopupOTPSMS(OTPFlag flag)
        {
            InitializeComponent();
            // TabMenuModel must be assigned here before Test runs, because Test sets its
            // BackCommand.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "OTPPopup", this, true, false, false);
            _optFlag = new OTPFlag();
            _optFlag = flag;
            // RefeshData is async void, so the constructor does not wait for it; Test wires the
            // handlers while the lookup and first send are still in flight, and paramVerifyOtp
            // stays null until the send succeeds.
            RefeshData();
            Test();
        }
        /// <summary>
        /// Fetches customer details through the RequestCI endpoint, then sends the first OTP with
        /// them; every failure path hides the loading indicator before showing an alert.
        /// </summary>
        async void RefeshData()
        {
            await PopupExtension.ShowLoading();
            try
            {
                // Application and JobType are fixed for this flow; PhoneNumber and UserNameSend
                // stay empty until the lookup fills them.
                paramsSendOTP = new SEND_OTP_MODEL
                {
                    Application = "HPL",
                    JobType = "PIN",
                    PhoneNumber = "",
                    UserNameSend = "",
                };
                RequestCIModel paramRequest = new RequestCIModel()
                {
                    nameID = UserId.MyProperty
                };
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/RequestCI/", paramRequest);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // The status is compared as text; a JSON boolean true gives "True" from
                    // Newtonsoft's ToString.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // The output field holds JSON as a string, so it is parsed a second time
                        // to reach INFORMATION.
                        var resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        var resource = resourceSer["INFORMATION"];
                        // MAIN_MOBILE is preferred; if it is blank or only whitespace, MOBILE is
                        // used instead.
                        string addXTel = !string.IsNullOrWhiteSpace(resource["MAIN_MOBILE"].ToString()) ? resource["MAIN_MOBILE"].ToString() : resource["MOBILE"].ToString();
                        paramsSendOTP.PhoneNumber = addXTel;
                        // Gives NAME, a space and SURNAME, for example "A" and "B" become "A B"; a
                        // blank NAME gives "-" whatever the SURNAME holds.
                        paramsSendOTP.UserNameSend = !string.IsNullOrWhiteSpace(resource["NAME"].ToString()) ? resource["NAME"].ToString() + " " + resource["SURNAME"].ToString() : "-";
                        // The loading indicator is hidden here because SendOTPFunctionAsync shows
                        // and hides its own.
                        await PopupExtension.HideLoading();
                        // The send method encrypts the fields of the object it receives, so a
                        // clone is passed and paramsSendOTP is not handed over directly.
                        await SendOTPFunctionAsync(paramsSendOTP.CloneObject());
                    }
                    else
                    {
                        await PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
                else
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                }
            }
            catch (Exception)
            {
                // Any exception in the lookup, whether network, parsing or a missing key, ends
                // here with the generic connection alert.
                await PopupExtension.HideLoading();
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ\nกรุณาลองใหม่ภายหลัง หรือ\nติดต่อ Call Center 02-000-0000", "OK");
            }
        }
        /// <summary>
        /// Marks the outcome as not verified and closes the popup without animation; FlagClick
        /// keeps repeated back taps from popping twice.
        /// </summary>
        private async void Back_ClickedAsync()
        {
            if (FlagClick)
            {
                FlagClick = false;
                _optFlag.Flag = false;
                await Navigation.PopPopupAsync(false);
                FlagClick = true;
            }
        }
        /// <summary>
        /// Wires the back command and every tap gesture; it needs InitializeComponent to have
        /// created the named controls and TabMenuModel to be assigned.
        /// </summary>
        private void Test()
        {
            TabMenuModel.BackCommand = new Command(() => Back_ClickedAsync());
            // Resend tap: sends a new OTP from a clone of the stored request, and on success a new
            // Ref replaces the previous one.
            sendOTPTap.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await SendOTPFunctionAsync(paramsSendOTP.CloneObject());
                        FlagClick = true;
                    }
                })
            });
            // Confirm tap: checks that a code was typed and that a send has succeeded, then
            // verifies the typed code.
            NextToSettingPin.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        if (!string.IsNullOrWhiteSpace(EntryPin.Text))
                        {
                            // Null means no send has succeeded yet, so there is no Ref to verify
                            // against.
                            if (paramVerifyOtp == null)
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ\nกรุณาลองใหม่ภายหลัง หรือ\nติดต่อ Call Center 02-000-0000", "OK");
                                FlagClick = true;
                                return;
                            }
                            // The typed code goes into the stored plain request; only the clone is
                            // encrypted by VerifyOTPFunctionAsync.
                            paramVerifyOtp.OTP = _otpStr;
                            var chkVerify = await VerifyOTPFunctionAsync(paramVerifyOtp.CloneObject());
                            if (chkVerify)
                            {
                                // Flag is set before the popup closes, so it already holds true
                                // once the popup is gone.
                                _optFlag.Flag = true;
                                FlagClick = true;
                                await Navigation.PopPopupAsync(false);
                            }
                            else
                            {
                                FlagClick = true;
                                // A failed verification clears both the entry and _otpStr so the
                                // user types the code again from scratch.
                                EntryPin.Text = "";
                                _otpStr = EntryPin.Text;
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "กรุณากรอกรหัส  OTP", "OK");
                        }
                        // Restores the guard on every path that did not return early, including
                        // the empty-entry alert.
                        FlagClick = true;
                    }
                })
            });
            // Each digit key x0 to x9 appends its own digit and copies the text to _otpStr;
            // tapping 1, 2, 3 gives "123". The code sets no length limit.
            x0.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "0";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "1";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "2";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "3";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x4.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "4";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x5.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "5";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x6.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "6";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x7.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "7";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x8.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "8";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            x9.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        EntryPin.Text = EntryPin.Text + "9";
                        _otpStr = EntryPin.Text;
                        FlagClick = true;
                    }
                })
            });
            // Delete removes the last character, for example "123" becomes "12", and does nothing
            // when the entry is empty. Unlike the digit keys, it does not check FlagClick.
            DeletePin.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    int c = EntryPin.Text.Length;
                    if (c != 0)
                    {
                        EntryPin.Text = EntryPin.Text.Substring(0, c - 1);
                        _otpStr = EntryPin.Text;
                    }
                })
            });
        }
        /// <summary>
        /// Encrypts the received request in place, posts it to OTPSendSMS and, on success, shows
        /// the masked phone with the Ref and prepares paramVerifyOtp. Every path hides the loading
        /// indicator and sets FlagClick back to true.
        /// </summary>
        private async Task SendOTPFunctionAsync(SEND_OTP_MODEL _otpSend)
        {
            await PopupExtension.ShowLoading();
            try
            {
                // Each field is encrypted with EncryptQueryString before posting; this changes the
                // object passed in, which is why callers pass a clone.
                _otpSend.PhoneNumber = publicClassApi.EncryptQueryString(_otpSend.PhoneNumber);
                _otpSend.Application = publicClassApi.EncryptQueryString(_otpSend.Application);
                _otpSend.JobType = publicClassApi.EncryptQueryString(_otpSend.JobType);
                _otpSend.UserNameSend = publicClassApi.EncryptQueryString(_otpSend.UserNameSend);
                string jsonDocsUpdate = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/OTPSendSMS/", _otpSend);
                var jsonDocUpdate = JObject.Parse(jsonDocsUpdate);
                if (jsonDocUpdate != null)
                {
                    if (jsonDocUpdate["status"].ToString() == "True")
                    {
                        var resource = JObject.Parse(jsonDocUpdate["output"].ToString());
                        // Success for sending is read from the nested ProcessResult.Successed
                        // value, not from the outer status alone.
                        if ((resource["ProcessResult"]["Successed"].ToString() == "True"))
                        {
                            // The label and entry changes are queued on the main thread, since
                            // this point can follow awaited network calls.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Masks four digits after the first two: "0812345678" becomes
                                // "08XXXX5678". A number shorter than six characters shows only
                                // "XXXX"; the reference text and Ref follow.
                                telAndRefLabel.Text = (paramsSendOTP.PhoneNumber.Length >= 6 ? paramsSendOTP.PhoneNumber.Remove(2, 4).Insert(2, "XXXX") : "XXXX") + " รหัสอ้างอิง " + resource["Ref"].ToString();
                                EntryPin.Text = "";
                                _otpStr = EntryPin.Text;
                            });
                            // Built from the plain phone in paramsSendOTP and the returned Ref;
                            // OTP stays empty until the confirm tap fills it.
                            paramVerifyOtp = new Verify_OTP_MODEL
                            {
                                OTP = "",
                                PhoneNumber = paramsSendOTP.PhoneNumber,
                                REF = resource["Ref"].ToString()
                            };

                            await PopupExtension.HideLoading();
                            FlagClick = true;
                        }
                        else
                        {
                            await PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", resource["ErrorMessage"].ToString(), "OK");
                            FlagClick = true;
                        }
                    }
                    else
                    {
                        await PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", jsonDocUpdate["textError"].ToString(), "OK");
                        FlagClick = true;
                    }
                }
                else
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", jsonDocUpdate["textError"].ToString(), "OK");
                    FlagClick = true;
                }
            }
            catch (Exception)
            {
                await PopupExtension.HideLoading();
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ\nกรุณาลองใหม่ภายหลัง หรือ\nติดต่อ Call Center 02-000-0000", "OK");
                FlagClick = true;
            }
        }
        /// <summary>
        /// Encrypts the received request in place and posts it to OTPVerify. It returns true only
        /// when output.Successed reads "True"; every other path, exceptions included, shows an
        /// alert and returns false, and each path hides the loading indicator first.
        /// </summary>
        private async Task<bool> VerifyOTPFunctionAsync(Verify_OTP_MODEL _otpVerify)
        {
            await PopupExtension.ShowLoading();
            try
            {
                _otpVerify.OTP = publicClassApi.EncryptQueryString(_otpVerify.OTP);
                _otpVerify.PhoneNumber = publicClassApi.EncryptQueryString(_otpVerify.PhoneNumber);
                _otpVerify.REF = publicClassApi.EncryptQueryString(_otpVerify.REF);

                string jsonDocsUpdate = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/OTPVerify/", _otpVerify);
                var jsonDocUpdate = JObject.Parse(jsonDocsUpdate);
                if (jsonDocUpdate != null)
                {
                    if (jsonDocUpdate["status"].ToString() == "True")
                    {
                        var resource = JObject.Parse(jsonDocUpdate["output"].ToString());
                        // Unlike the send response, Successed sits directly on output here, not
                        // under ProcessResult.
                        if ((resource["Successed"].ToString() == "True"))
                        {
                            await PopupExtension.HideLoading();
                            return true;
                        }
                        else
                        {
                            await PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", resource["ErrorMessage"].ToString(), "OK");
                            return false;
                        }
                    }
                    else
                    {
                        await PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", jsonDocUpdate["textError"].ToString(), "OK");
                        return false;
                    }
                }
                else
                {
                    await PopupExtension.HideLoading();
                    await DisplayAlert("แจ้งเตือน", jsonDocUpdate["textError"].ToString(), "OK");
                    return false;
                }
            }
            catch (Exception)
            {
                await PopupExtension.HideLoading();
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ\nกรุณาลองใหม่ภายหลัง หรือ\nติดต่อ Call Center 02-000-0000", "OK");
                return false;
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // When no connection is found, an internet notice popup is pushed over this one; the
            // requests started by the constructor are not stopped.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        /// <summary>
        /// Returning false keeps the popup open when the background is tapped, so the back command
        /// and a successful verification are the only paths here that close it and set Flag.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
