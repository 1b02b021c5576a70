/*
 * Drives a modal popup in which the user types an OTP on an on-screen keypad to confirm a PIN
 * change. On construction it loads the user's contact details from the service, shows a masked
 * phone number with the OTP reference, and wires every tap handler. The user can request a new
 * OTP, which replaces the reference used for verification. Submitting sends the OTP, reference,
 * old PIN and new PIN to the update endpoint, and on success opens the PIN login popup. The
 * outcome is written to the OTPFlag passed in: false on back, true on successful verification.
 */
using System;
using System.Threading.Tasks;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.LogIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupOTP : Rg.Plugins.Popup.Pages.PopupPage
    {

        /// <summary>
        /// Shared guard for the tap handlers: each guarded handler checks it, clears it while
        /// working and sets it again afterwards, so taps arriving while it is false are ignored.
        /// DeletePin does not consult it.
        /// </summary>
        private bool FlagClick = true;
        private OTPFlag _optFlag;
        private SEND_OTP_MODEL paramsSendOTP;
        private UpdateUserPINModel VerifyOtp;
        private Verify_OTP_MODEL paramVerifyOtp;
        /// <summary>
        /// Mirror of EntryPin.Text, rewritten after every keypad change, so it is the value copied
        /// into VerifyOtp.OtpValue on submit.
        /// </summary>
        private string _otpStr = "";
        /// <summary>
        /// Reference supplied by the caller; RefeshData shows it in the label until a resend
        /// returns a new one.
        /// </summary>
        private string _otpRef = "";
        /// <summary>
        /// Passed on unchanged to PopupLoginPin after a successful verification.
        /// </summary>
        private string _NamePage = "";
        public PopupOTP(OTPFlag flag, string Refotp, string pinNew, string pinOld, string NamePage)
        {
            InitializeComponent();
            // Test later assigns BackCommand on the model returned here, so this call must come
            // before Test.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "OTPPopup", this, true, false, false);
            _optFlag = new OTPFlag();
            _optFlag = flag;
            _otpRef = Refotp;
            // Collects the PIN pair and OTP reference now; OtpValue is filled in only when the
            // user submits.
            VerifyOtp = new UpdateUserPINModel();
            VerifyOtp.OldPIN = pinOld;
            VerifyOtp.NewPIN = pinNew;
            VerifyOtp.OtpRef = Refotp;
            _NamePage = NamePage;
            // RefeshData is async void and not awaited, so Test wires the handlers while the
            // contact lookup may still be running.
            RefeshData();
            Test();
        }

        /// <summary>
        /// Fetches the user's information record to fill the phone number and display name that
        /// SendOTPFunctionAsync later sends. Any exception, including a missing field, ends in the
        /// generic connection alert, and the loading indicator is hidden in every case by the
        /// finally block.
        /// </summary>
        private async void RefeshData()
        {
            await PopupExtension.ShowLoading();
            try
            {
                // Fixed application and job values, with empty phone and name until the lookup
                // succeeds.
                paramsSendOTP = new SEND_OTP_MODEL();
                paramsSendOTP.Application = "HPL";
                paramsSendOTP.JobType = "PIN";
                paramsSendOTP.PhoneNumber = "";
                paramsSendOTP.UserNameSend = "";

                var paramRequest = new RequestCIModel();
                // The lookup is keyed by the stored user id.
                paramRequest.nameID = PublicClass.UserId.MyProperty;

                var jsonDocs = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/RequestCI/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // Status is compared as text, so only the exact string True counts as success.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        var resource = resourceSer["INFORMATION"];
                        // MAIN_MOBILE wins when it has non-blank text; otherwise MOBILE is used as
                        // is.
                        var addXTel = !String.IsNullOrWhiteSpace((resource["MAIN_MOBILE"]).ToString()) ? resource["MAIN_MOBILE"].ToString() : resource["MOBILE"].ToString();
                        paramsSendOTP.PhoneNumber = addXTel;
                        // Name becomes NAME, a space, then SURNAME; when NAME is blank the single
                        // character - is sent instead.
                        paramsSendOTP.UserNameSend = !String.IsNullOrWhiteSpace((resource["NAME"]).ToString()) ? resource["NAME"].ToString() + " " + resource["SURNAME"].ToString() : "-";

                        // Label and entry are controls, so the update is posted to the UI thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Masks four digits after the first two: for 0812345678, Remove(2, 4)
                            // gives 085678 and Insert gives 08XXXX5678. Numbers shorter than six
                            // characters are shown as XXXX alone, which also keeps Remove from
                            // running past the end.
                            telAndRefLabel.Text = (paramsSendOTP.PhoneNumber.Length >= 6 ? paramsSendOTP.PhoneNumber.Remove(2, 4).Insert(2, "XXXX") : "XXXX") + " รหัสอ้างอิง " + _otpRef;

                            EntryPin.Text = "";
                            _otpStr = EntryPin.Text;
                        });

                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ\nกรุณาลองใหม่ภายหลัง หรือ\nติดต่อ Call Center 02-000-0000", "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Closes the popup without animation and records Flag as false, so the holder of the
        /// OTPFlag sees that verification did not happen.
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
            return;
        }

        /// <summary>
        /// Binds the back command and every tap handler; runs once from the constructor.
        /// </summary>
        private void Test()
        {
            TabMenuModel.BackCommand = new Command(() => Back_ClickedAsync());

            sendOTPTap.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // Works on a clone of the send model, because SendOTPFunctionAsync
                        // overwrites each field of the model it receives with an encrypted value.
                        await SendOTPFunctionAsync(paramsSendOTP.CloneObject());
                        FlagClick = true;
                    }

                })
            });
            NextToSettingPin.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // A blank entry only raises a prompt; the verify call is never made.
                        if (!String.IsNullOrWhiteSpace(EntryPin.Text))
                        {
                            // Uses the mirror field, which equals EntryPin.Text after every keypad
                            // change.
                            VerifyOtp.OtpValue = _otpStr;
                            Boolean chkVerify = await VerifyOTPFunctionAsync(VerifyOtp);
                            if (chkVerify)
                            {
                                // Flag is set and the guard reopened before the push, so the guard
                                // stays open while the next popup is shown.
                                _optFlag.Flag = true;
                                FlagClick = true;
                                await Navigation.PushPopupAsync(new PopupLoginPin(1, _NamePage), false);
                            }
                            else
                            {
                                FlagClick = true;
                                // After a failed verification the entry is cleared so the user
                                // retypes the full code; the early return skips the later reset
                                // because FlagClick is already true.
                                EntryPin.Text = "";
                                _otpStr = EntryPin.Text;
                                return;
                            }

                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "กรุณากรอกรหัส  OTP", "OK");

                        }
                        FlagClick = true;
                    }

                })
            });

            // Keys x0 to x9 each append their own digit to the entry and refresh the mirror field;
            // they differ only in the digit appended.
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
            // Removes the last character, so 123 becomes 12; an empty entry is left as is because
            // Substring with length -1 would throw.
            DeletePin.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    var len = EntryPin.Text.Length;
                    if (len != 0)
                    {
                        EntryPin.Text = EntryPin.Text.Substring(0, len - 1);
                        _otpStr = EntryPin.Text;

                    }


                })
            });
        }

        /// <summary>
        /// Requests a new SMS OTP. Phone number, application, job type and name are encrypted into
        /// the passed model before the post. When the service reports success, the label shows the
        /// new reference and the entry is cleared, and VerifyOtp is reset with the new reference so
        /// the next submit verifies against it. Every other path shows an alert and reopens
        /// FlagClick, and the loading indicator is hidden in the finally block.
        /// </summary>
        async System.Threading.Tasks.Task SendOTPFunctionAsync(CustomerApp.Model.SEND_OTP_MODEL _otpSend)
        {
            await PopupExtension.ShowLoading();
            try
            {
                // Reads the plain phone number from paramsSendOTP, since the field on the passed
                // model is being replaced here.
                _otpSend.PhoneNumber = PublicClass.publicClassApi.EncryptQueryString(paramsSendOTP.PhoneNumber);
                _otpSend.Application = PublicClass.publicClassApi.EncryptQueryString("HPL");
                _otpSend.JobType = PublicClass.publicClassApi.EncryptQueryString("PIN");
                _otpSend.UserNameSend = PublicClass.publicClassApi.EncryptQueryString(_otpSend.UserNameSend);

                var jsonDocsUpdate = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/OTPSendSMS/", _otpSend);
                var jsonDocUpdate = JObject.Parse(jsonDocsUpdate);
                if (jsonDocUpdate != null)
                {

                    if (jsonDocUpdate["status"].ToString() == "True")
                    {
                        var resource = JObject.Parse(jsonDocUpdate["output"].ToString());

                        // Success needs two checks: the outer status and ProcessResult.Successed,
                        // both compared as the text True.
                        if (resource["ProcessResult"]["Successed"].ToString() == "True")
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                telAndRefLabel.Text = (paramsSendOTP.PhoneNumber.Length >= 6 ? paramsSendOTP.PhoneNumber.Remove(2, 4).Insert(2, "XXXX") : "XXXX") + " รหัสอ้างอิง " + resource["Ref"].ToString();

                                EntryPin.Text = "";
                                _otpStr = EntryPin.Text;
                            });
                            // Clears any earlier code so it cannot be submitted with the new
                            // reference.
                            VerifyOtp.OtpValue = "";
                            VerifyOtp.OtpRef = resource["Ref"].ToString();

                            FlagClick = true;
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", resource["ErrorMessage"].ToString(), "OK");
                            FlagClick = true;
                        }

                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", jsonDocUpdate["textError"].ToString(), "OK");
                        FlagClick = true;
                    }
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", jsonDocUpdate["textError"].ToString(), "OK");
                    FlagClick = true;

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ\nกรุณาลองใหม่ภายหลัง หรือ\nติดต่อ Call Center 02-000-0000", "OK");
                FlagClick = true;
            }
            finally
            {
                await PopupExtension.HideLoading();
            }

        }

        /// <summary>
        /// Posts the typed OTP, its reference and the old and new PINs, each encrypted, to the PIN
        /// update endpoint, with the stored user id as the access token. Returns true only when the
        /// outer status and IsSuccess are both the text True; every other path alerts and returns
        /// false. The alert is awaited before returning, so the caller acts only after the user
        /// dismisses it.
        /// </summary>
        async Task<Boolean> VerifyOTPFunctionAsync(UpdateUserPINModel _otpVerify)
        {
            var chkVerify = false;
            await PopupExtension.ShowLoading();
            try
            {
                Verify_OTP_MODEL sendDataDoc = new Verify_OTP_MODEL();
                sendDataDoc.OtpValue = PublicClass.publicClassApi.EncryptQueryString(_otpVerify.OtpValue);
                sendDataDoc.AccessToken = PublicClass.UserId.MyProperty;
                sendDataDoc.OtpRef = PublicClass.publicClassApi.EncryptQueryString(_otpVerify.OtpRef);
                sendDataDoc.NewPIN = PublicClass.publicClassApi.EncryptQueryString(_otpVerify.NewPIN);
                sendDataDoc.OldPIN = PublicClass.publicClassApi.EncryptQueryString(_otpVerify.OldPIN);
                var jsonDocUpdateV = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/UpdateUserPINv2/", sendDataDoc);
                var jsonDocVerify = JObject.Parse(jsonDocUpdateV);
                if (jsonDocVerify != null)
                {
                    if (jsonDocVerify["status"].ToString() == "True")
                    {
                        // Parsed as a JToken, because only its fields are indexed below.
                        var resource = JToken.Parse(jsonDocVerify["output"].ToString());

                        if (resource["IsSuccess"].ToString() == "True")
                        {
                            var massage = resource["Data"].ToString();
                            // The success texts True and Update Success are replaced by a fixed
                            // message; any other Data text is shown as returned.
                            if (massage == "True" || massage == "Update Success")
                            {
                                massage = "แก้ไข Pin สำเร็จ";
                            }
                            await DisplayAlert("แจ้งเตือน", massage, "OK");
                            FlagClick = true;
                            chkVerify = true;
                        }
                        else
                        {

                            await DisplayAlert("แจ้งเตือน", resource["ErrorMessage"].ToString(), "OK");
                            FlagClick = true;
                            chkVerify = false;
                        }
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", jsonDocVerify["textError"].ToString(), "OK");
                        FlagClick = true;
                        chkVerify = false;
                    }
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", jsonDocVerify["textError"].ToString(), "OK");
                    chkVerify = false;

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ\nกรุณาลองใหม่ภายหลัง หรือ\nติดต่อ Call Center 02-000-0000", "OK");
                chkVerify = false;
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
            return chkVerify;

        }

        /// <summary>
        /// Each time the popup appears, connectivity is checked and the no-internet popup is pushed
        /// on top when the check fails.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackgroundClicked()
        {
            // Prevent close popup when click outside
            return false;
        }
    }
}
