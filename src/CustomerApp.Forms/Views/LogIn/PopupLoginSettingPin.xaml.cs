/*
 * Drives a six-digit PIN keypad popup that registers, updates or changes a customer's passcode
 * through publicClassApi, depending on the mode number passed in. The constructor sets the title
 * and button text for the mode and wires the save or next button. Test wires the digit and delete
 * keys, which edit the shared pin string, and PinCount colours the matching dot. The shared
 * FlagClick field keeps taps from overlapping while an API call is awaited. In the change flow,
 * the popup first verifies the old PIN, then opens a second instance in mode 4 to send an OTP, and
 * Popup_Disappearing switches it into final save once an OTP popup closes with its flag set.
 */
using CustomerApp.Controller;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.LogIn
{
    public partial class PopupLoginSettingPin : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Digits typed so far. The digit keys append only while it is shorter than six, so it
        /// holds zero to six characters.
        /// </summary>
        string pin = "";
        /// <summary>
        /// Tap guard shared by the back command, every keypad key except delete, and the save
        /// handler. The save handler leaves it false across its awaits, so digits typed during an
        /// API call are ignored.
        /// </summary>
        bool FlagClick = true;
        string _NamePage = "";
        /// <summary>
        /// PIN verified in an earlier step. Only mode 4 keeps the constructor value; every other
        /// mode clears it, and Popup_Disappearing sets it later.
        /// </summary>
        string oldPin = "";
        /// <summary>
        /// The same instance is handed to PopupOTP in mode 4 and read back in Popup_Disappearing,
        /// so that handler sees whatever state that popup left in it.
        /// </summary>
        Model.OTPFlag _otpFlag = new Model.OTPFlag();
        /// <summary>
        /// Mode: 1 registers a new PIN, 3 updates it, 4 sends an OTP for a verified old PIN, and
        /// any other value starts the change flow by verifying the old PIN.
        /// </summary>
        int _Ty = 1;
        /// <summary>
        /// isNameId is used only in mode 1 as the user id for registration; pinOld is kept only in
        /// mode 4.
        /// </summary>
        public PopupLoginSettingPin(int Ty, string NamePage, string isNameId, string pinOld)
        {
            InitializeComponent();
            _Ty = Ty;
            _NamePage = NamePage;
            oldPin = pinOld;
            #region Header
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "LoginUserName", this, true, false, false);
            // Back closes this popup at most once at a time, because FlagClick is false until
            // PopAsync completes.
            TabMenuModel.BackCommand = new Command(async () =>
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    FlagClick = true;
                }
            });
            #endregion
            // All six dots show the same glyph. Entered digits are shown only by colour: light
            // grey for empty, blue for filled.
            Pin1.Text = "●";
            Pin2.Text = "●";
            Pin3.Text = "●";
            Pin4.Text = "●";
            Pin5.Text = "●";
            Pin6.Text = "●";
            #region SetPin
            // Title and button text depend on the mode. The text "ต่อไป" (next) is checked later
            // to route the save tap, so changing these labels changes behaviour.
            if (_Ty == 1 || _Ty == 3)
            {
                TabMenuModel.Title = "ตั้งค่า PIN";
                LbBtnSave.Text = "บันทึก";
                oldPin = "";
            }
            else if (_Ty == 4)
            {
                TabMenuModel.Title = "ตั้งค่า PIN ใหม่";
                LbBtnSave.Text = "ต่อไป";
            }
            else
            {
                TabMenuModel.Title = "ระบุ PIN เดิม";
                LbBtnSave.Text = "ต่อไป";
                oldPin = "";
            }
            // Clearing the binding context before setting it again makes bindings re-read
            // TabMenuModel, so the new Title is displayed.
            BindingContext = null;
            BindingContext = TabMenuModel;
            #endregion

            Test();
            // Save or next handler. It only acts on a full six-digit pin, and every path ends with
            // FlagClick reset, either in a branch or after it.
            NextToLoginPin.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    try
                    {
                        if (FlagClick)
                        {
                            // Loading is shown only when the tap is accepted, but the finally
                            // block hides it even for an ignored tap.
                            await PopupExtension.ShowLoading();
                            FlagClick = false;
                            // Fewer than six digits skips every API call and shows the "enter all
                            // 6 digits" alert below.
                            if (pin != null && pin.Length == 6)
                            {
                                if (_Ty == 1 || _Ty == 3)
                                {
                                    try
                                    {
                                        if (_Ty == 1)
                                        {
                                            // Registration links the PIN to isNameId, then stores
                                            // that id as the current user before setting up
                                            // notifications.
                                            await publicClassApi.RegisterPasscode(isNameId, pin);
                                            UserId.MyProperty = isNameId;
                                            // The notification setup through DependencyService
                                            // runs only on Android; push registration with
                                            // Firebase runs on every platform.
                                            if (Device.RuntimePlatform == "Android")
                                            {
                                                DependencyService.Get<IStartNotiConfig>().StartNotiConfig();
                                            }
                                            await FirebasePushNotification.RegisterDevice();
                                            await DisplayAlert("แจ้งเตือน", "บันทึกสำเร็จ", "OK");
                                            UserPin.MyProperty = pin;
                                            // After success, the PIN is cached in UserPin and the
                                            // PIN login popup opens in mode 1 on top of this one.
                                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopupLoginPin(1, _NamePage), false);
                                            FlagClick = true;
                                        }
                                        else
                                        {
                                            await publicClassApi.UpdatePasscode(pin);
                                            await DisplayAlert("แจ้งเตือน", "ทำการบันทึก PIN สำเร็จ", "OK");
                                            UserPin.MyProperty = pin;
                                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopupLoginPin(1, _NamePage), false);
                                            FlagClick = true;
                                        }
                                    }
                                    catch (Exception inEx)
                                    {
                                        await DisplayAlert("แจ้งเตือน", inEx.Message, "OK");
                                        // Even when registration or update fails, the PIN login
                                        // popup is still opened after the error alert.
                                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopupLoginPin(1, _NamePage), false);
                                        FlagClick = true;
                                    }
                                }
                                else
                                {
                                    // Verify step of the change flow: the label still reads next
                                    // and the mode is not 4.
                                    if (LbBtnSave.Text == "ต่อไป" && _Ty != 4)
                                    {
                                        try
                                        {
                                            var result = await publicClassApi.VerifyPasscode(pin);
                                            if (result.CustomerToken.IsNotNull())
                                            {
                                                UserId.MyProperty = result.CustomerToken;
                                                // The verified PIN becomes pinOld of a new mode 4
                                                // instance, where the user types the new PIN.
                                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopupLoginSettingPin(4, _NamePage, "", pin), false);
                                            }
                                            else
                                            {
                                                // A forced logout unregisters push notifications,
                                                // runs the logout routine, subscribes to the topic
                                                // again, refreshes the badge, opens the login page
                                                // and pops the current navigation page.
                                                if (result.ForceLogout)
                                                {
                                                    await DisplayAlert("แจ้งเตือน", result.ErrorMessage, "ตกลง");
                                                    if (Device.RuntimePlatform == "Android")
                                                    {
                                                        DependencyService.Get<IStartNotiConfig>().StopNotiConfig();
                                                    }
                                                    await FirebasePushNotification.UnregisterDevice();
                                                    ForceLogOut.ForceLogOutFunc();
                                                    FirebasePushNotification.SubScribeMASTopic();
                                                    MainControl.ChangeBadge();
                                                    PopupLoginPage Nav = new PopupLoginPage(0, "NewMenuPage");
                                                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(Nav);
                                                    await Navigation.PopAsync(false);
                                                    FlagClick = true;
                                                }
                                                else
                                                {
                                                    await DisplayAlert("แจ้งเตือน", result.ErrorMessage, "OK");
                                                    // A wrong PIN greys all six dots and empties pin, so
                                                    // the user starts again from the first digit.
                                                    Pin1.TextColor = Color.LightGray;
                                                    Pin2.TextColor = Color.LightGray;
                                                    Pin3.TextColor = Color.LightGray;
                                                    Pin4.TextColor = Color.LightGray;
                                                    Pin5.TextColor = Color.LightGray;
                                                    Pin6.TextColor = Color.LightGray;
                                                    // Removing from index Length - 6 leaves an empty
                                                    // string for a six-character pin, for example
                                                    // "123456" becomes "".
                                                    pin = pin.Remove(pin.Length - 6);
                                                    FlagClick = true;
                                                }
                                            }
                                        }
                                        catch (Exception inEx)
                                        {
                                            await DisplayAlert("แจ้งเตือน", inEx.Message, "OK");
                                            Pin1.TextColor = Color.LightGray;
                                            Pin2.TextColor = Color.LightGray;
                                            Pin3.TextColor = Color.LightGray;
                                            Pin4.TextColor = Color.LightGray;
                                            Pin5.TextColor = Color.LightGray;
                                            Pin6.TextColor = Color.LightGray;
                                            pin = pin.Remove(pin.Length - 6);
                                            FlagClick = true;
                                        }
                                    }
                                    else if (_Ty == 4)
                                    {
                                        try
                                        {
                                            // Mode 4 sends the already verified old PIN to request
                                            // an OTP. The returned token replaces UserId before
                                            // the OTP popup opens.
                                            var result = await publicClassApi.VerifyAndSendOTPPasscode(oldPin);
                                            UserId.MyProperty = result.CustomerToken;
                                            // The OTP popup receives the shared flag, the OTP
                                            // reference, the new PIN and the old PIN, so
                                            // confirmation happens there.
                                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopupOTP(_otpFlag, result.OTPRef, pin, oldPin, _NamePage), false);
                                            FlagClick = true;
                                        }
                                        catch (Exception inEx)
                                        {
                                            await DisplayAlert("แจ้งเตือน", inEx.Message, "OK");
                                            Pin1.TextColor = Color.LightGray;
                                            Pin2.TextColor = Color.LightGray;
                                            Pin3.TextColor = Color.LightGray;
                                            Pin4.TextColor = Color.LightGray;
                                            Pin5.TextColor = Color.LightGray;
                                            Pin6.TextColor = Color.LightGray;
                                            pin = pin.Remove(pin.Length - 6);
                                            FlagClick = true;
                                        }
                                    }
                                    else
                                    {
                                        // Reached only when the mode is not 1, 3 or 4 and the
                                        // label is no longer next, which happens after
                                        // Popup_Disappearing has switched the popup to save with
                                        // oldPin set.
                                        try
                                        {
                                            await publicClassApi.ChangePasscode(oldPin, pin);
                                            await DisplayAlert("แจ้งเตือน", "ทำการเปลี่ยน PIN สำเร็จ", "OK");
                                            UserPin.MyProperty = pin;
                                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopupLoginPin(1, _NamePage), false);
                                            FlagClick = true;
                                        }
                                        catch (Exception inEx)
                                        {
                                            await DisplayAlert("แจ้งเตือน", inEx.Message, "OK");
                                            // On a failed change, the typed PIN and dots are kept,
                                            // unlike in the verify branches.
                                            FlagClick = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "กรุณากรอก Pin ให้ครบ 6 หลัก", "OK");
                                FlagClick = true;
                            }
                            // Resets the guard on every path, including branches that already
                            // reset it.
                            FlagClick = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                        FlagClick = true;
                    }
                    finally
                    {
                        await PopupExtension.HideLoading();
                    }
                })
            });
        }
        private void old_pin()
        {
            oldPin = pin;
        }
        /// <summary>
        /// Reacts to a disappearing popup by the runtime type name of the sender. Only a
        /// PopupOTPSMS with the shared flag set moves this page into the final save step.
        /// </summary>
        private void Popup_Disappearing(object sender, EventArgs e)
        {
            string s = sender.GetType().Name;
            if (s == "PopupOTPSMS" && _otpFlag.Flag)
            {
                // The page becomes "enter new PIN" with the save label, so the next save tap
                // reaches the ChangePasscode branch.
                TabMenuModel.Title = "ระบุ PIN ใหม่";
                Pin1.TextColor = Color.LightGray;
                Pin2.TextColor = Color.LightGray;
                Pin3.TextColor = Color.LightGray;
                Pin4.TextColor = Color.LightGray;
                Pin5.TextColor = Color.LightGray;
                Pin6.TextColor = Color.LightGray;
                LbBtnSave.Text = "บันทึก";
                // The current PIN becomes oldPin before pin is emptied, so ChangePasscode gets the
                // earlier PIN and the one typed next.
                oldPin = pin;
                pin = pin.Remove(pin.Length - 6);
                BindingContext = null;
                BindingContext = TabMenuModel;
            }
            else
            {
                // Any other disappearing popup resets the keypad: dots grey, pin emptied, guard
                // released.
                Pin1.TextColor = Color.LightGray;
                Pin2.TextColor = Color.LightGray;
                Pin3.TextColor = Color.LightGray;
                Pin4.TextColor = Color.LightGray;
                Pin5.TextColor = Color.LightGray;
                Pin6.TextColor = Color.LightGray;
                pin = pin.Remove(pin.Length - 6);
                FlagClick = true;
            }
        }
        private void RefreshData()
        {
        }
        /// <summary>
        /// Without a connection, a no-internet popup is pushed over this one; otherwise RefreshData
        /// runs.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopUpInternetPage(), true);
            }
            else
            {
                RefreshData();
            }
        }
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        /// <summary>
        /// Colours only the dot whose position equals the current length, for example length 3
        /// colours Pin3. Called after each append, it fills the dots one by one from left to right.
        /// </summary>
        async void PinCount()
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
            }
        }
        /// <summary>
        /// Wires the ten digit keys and the delete key. Every digit key follows the same pattern
        /// and differs only in the character it appends.
        /// </summary>
        private void Test()
        {
            x0.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The length check comes before the guard, so a seventh tap does nothing.
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            // The guard is set and cleared in the same synchronous call, so it
                            // only blocks digits while the save handler has it held.
                            FlagClick = false;
                            pin += "0";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            x1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "1";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            x2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "2";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            x3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "3";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            x4.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "4";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            x5.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "5";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });

            x6.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "6";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            x7.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "7";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            x8.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "8";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            x9.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length < 6)
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            pin += "9";
                            PinCount();
                            FlagClick = true;
                        }
                    }
                })
            });
            // Delete does not check FlagClick, so it can still remove digits while an API call is
            // awaited.
            DeletePin.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (pin.Length > 0)
                    {
                        // After removing the last digit, the dot just past the new length turns
                        // grey. For example, "123" becomes "12" and Pin3 is greyed.
                        pin = pin.Remove(pin.Length - 1);
                        #region ลบครั้งละ Pin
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
                        #endregion
                        // PinCount colours the dot at the new length again, which is already blue.
                        // At length 0 it changes nothing.
                        PinCount();
                    }
                })
            });
        }
        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
