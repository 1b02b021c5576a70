/*
 * Settings screen that shows either a logged-in or a logged-out layout, depending on whether
 * UserId.MyProperty is empty. It shows the app version and adds two switches built in code: one
 * for push-topic subscription and one for biometric login. The constructor adapts the layout to
 * the device and wires the tap handlers for logging out, changing the PIN and opening the OS
 * settings. OnAppearing runs each time the page is shown and copies the stored notification and
 * biometric flags back into the switches. Most handlers check connectivity first and show
 * PopUpInternetPage when offline. The shared FlagClick field blocks a second guarded tap while one
 * is still running.
 */
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views.LogIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Fingerprint;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageSetting : ContentPage
    {

        #region Variables
        /// <summary>
        /// True when no guarded action is running; each guarded handler sets it false before its
        /// awaited work and back to true afterwards.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Set to "PageSetting" in the constructor and passed as the page name to
        /// PopupLoginSettingPin and FunctionLogin.ShowNavigationLogin_SavePage.
        /// </summary>
        private String _NamePage = "";
        /// <summary>
        /// These initial instances are replaced in the constructor; the new switches are the ones
        /// added to stStk and stStkBio and hooked to the Toggled handlers.
        /// </summary>
        Switch notiSwitch = new Switch();
        Switch bioSwitch = new Switch();
        Image settingNoti = new Image();

        #endregion
        #region Contructure
        public PageSetting()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // TabMenuModel is replaced with the result of MainControl.SetResposiveMainMenu for
            // this page; the three trailing booleans are passed as they stand.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PageSetting", this, true, false, false);
            _NamePage = "PageSetting";

            #region Font & Version
            // Formats the version followed by the build number in parentheses; both labels receive
            // the same text.
            lbVersion1.Text = AppInfo.VersionString + " (" + AppInfo.BuildString + ")";
            lbVersion2.Text = AppInfo.VersionString + " (" + AppInfo.BuildString + ")";

            #endregion
            // An empty user id means logged out, so only notHasLog is shown. OnAppearing repeats
            // this check so the layout follows any login change made while the page was hidden.
            if (UserId.MyProperty != "")
            {
                hasLog.IsVisible = true;

                notHasLog.IsVisible = false;
            }
            else
            {
                hasLog.IsVisible = false;
                notHasLog.IsVisible = true;

            }


            #region Device
            // Android and iOS tablets get identical sizing. iOS phones only narrow the logout
            // buttons to 140, and Android phones keep the XAML values.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                gridMain.Margin = new Thickness(50, 0, 50, 0);
                imgProfile.WidthRequest = 128;
                imgProfile.HeightRequest = 128;
                imgProfile.Margin = new Thickness(0, 0, 15, 0);

                LogOutClick1.Margin = new Thickness(0, 8, 0, 0);
                LogOutClick1.WidthRequest = 150;
                LogOutClick2.Margin = new Thickness(0, 8, 0, 0);
                LogOutClick2.WidthRequest = 150;

                lbNameUser.FontSize = 32;
            }

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                gridMain.Margin = new Thickness(50, 0, 50, 0);
                imgProfile.WidthRequest = 128;
                imgProfile.HeightRequest = 128;
                imgProfile.Margin = new Thickness(0, 0, 15, 0);
                LogOutClick1.Margin = new Thickness(0, 8, 0, 0);
                LogOutClick1.WidthRequest = 150;
                LogOutClick2.Margin = new Thickness(0, 8, 0, 0);
                LogOutClick2.WidthRequest = 150;

                lbNameUser.FontSize = 32;

            }

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                LogOutClick1.Margin = new Thickness(0, 8, 0, 0);
                LogOutClick1.WidthRequest = 140;
                LogOutClick2.Margin = new Thickness(0, 8, 0, 0);
                LogOutClick2.WidthRequest = 140;
            }

            #endregion
            #region StackSwitch
            // Switches are appended to the end of their stacks. Assigning IsToggled from code
            // later, as OnAppearing does, also raises Toggled when the value changes, so the
            // handlers below run then too.
            notiSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stStk.Children.Add(notiSwitch);
            notiSwitch.Toggled += NotiSwitch_Toggled;

            bioSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stStkBio.Children.Add(bioSwitch);
            bioSwitch.Toggled += BiometricAuthSwitch_Toggled;
            #endregion
            #region Event Notification 
            // Passes "MASChannel" to the platform GotoAppSetting service. Because the call is
            // synchronous, the FlagClick guard only covers the duration of that call.
            settingNoti.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        DependencyService.Get<ICrossCommand>().GotoAppSetting("MASChannel");
                        FlagClick = true;
                    }
                })
            });
            #endregion
            #region btn logout
            // Full logout: stops Android notification config, unregisters the device from
            // Firebase, clears the session, and swaps which logout button is visible. It then
            // subscribes to the MAS topic again, updates the badge and shows the login popup
            // before removing this page. The loading indicator is hidden in finally, including on
            // the offline path.
            LogOutClick1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    try
                    {
                        await PopupExtension.ShowLoading();
                        if (!publicClassApi.CheckConnect())
                        {
                            await Navigation.PushPopupAsync(new PopUpInternetPage());
                        }
                        else if (FlagClick == true)
                        {
                            FlagClick = false;

                            //Unregister/Remove Device 
                            if (Device.RuntimePlatform == "Android")
                            {
                                DependencyService.Get<IStartNotiConfig>().StopNotiConfig();
                            }
                            await FirebasePushNotification.UnregisterDevice();
                            ForceLogOut.ForceLogOutFunc();
                            LogOutClick2.IsVisible = true;
                            LogOutClick1.IsVisible = false;
                            FirebasePushNotification.SubScribeMASTopic();
                            MainControl.ChangeBadge();

                            PopupLoginPage Nav = new PopupLoginPage(0, "PageSetting2");
                            await Navigation.PushPopupAsync(Nav);
                            // Pops this settings page without animation, leaving the login popup
                            // above the previous page.
                            await Navigation.PopAsync(false);

                            FlagClick = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Resetting the guard here keeps later taps working after a failure;
                        // otherwise FlagClick would stay false.
                        FlagClick = true;
                        await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                    }
                    finally
                    {
                        await PopupExtension.HideLoading();
                    }
                })
            });

            // Lighter logout path: it has no loading indicator and no device unregistering or
            // topic change. It clears the session, updates the badge and shows a login popup
            // targeting "NewMenuPage" while this page stays on the stack.
            LogOutClick2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (!publicClassApi.CheckConnect())
                    {
                        await Navigation.PushPopupAsync(new PopUpInternetPage());
                    }
                    else if (FlagClick == true)
                    {
                        FlagClick = false;

                        ForceLogOut.ForceLogOutFunc();

                        MainControl.ChangeBadge();
                        PopupLoginPage Nav = new PopupLoginPage(0, "NewMenuPage");
                        await Navigation.PushPopupAsync(Nav);
                        FlagClick = true;
                    }
                })
            });
            #endregion

            #region btn changpin
            // Opens the PIN-setting popup with mode 2 and this page's name, with the two empty
            // strings passed as they stand.
            BtnCreateNewPin.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {

                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        await Navigation.PushPopupAsync(new LogIn.PopupLoginSettingPin(2, _NamePage, "", ""), false);
                        FlagClick = true;
                    }
                })
            });
            #endregion
        }
        #endregion

        /// <summary>
        /// Stores the new value in CheckNotiSwitch so OnAppearing can restore it. This handler also
        /// runs when OnAppearing assigns IsToggled, which repeats the subscribe or unsubscribe
        /// call.
        /// </summary>
        private void NotiSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            CheckNotiSwitch.MyProperty = e.Value;

            if (e.Value == true)
            {
                FirebasePushNotification.SubScribeMASTopic();
            }
            else
            {
                FirebasePushNotification.UnSubScribeMASTopic();
            }
        }

        /// <summary>
        /// Turning the switch on first checks biometric availability. IsAvailableAsync(false) does
        /// not count device passcode as an alternative. Turning it off only clears BiometricAuth.
        /// </summary>
        private async void BiometricAuthSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                bool isFingerprintAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);

                if (isFingerprintAvailable == false)
                {
                    await DisplayAlert("Alert", "ระบบสแกนลายนิ้วมือ/ใบหน้า ไม่สามารถใช้งานได้", "ตกลง");
                    // Setting IsToggled to false raises Toggled again with false, so the else
                    // branch also runs and clears the flag.
                    bioSwitch.IsToggled = false;
                    BiometricAuth.MyProperty = false;
                    return;
                }

                // Setup only starts when the flag was off. When OnAppearing restores an already
                // enabled flag, the switch flips on but PIN setup is not launched again. The flag
                // is set before setup runs, and this handler does not read the setup result.
                if (BiometricAuth.MyProperty == false)
                {
                    BiometricAuth.MyProperty = true;
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginPinBioSetting(Navigation, "BioSettting");
                }
            }
            else
            {
                BiometricAuth.MyProperty = false;
            }
        }

        /// <summary>
        /// When offline, only the popup is shown; the layout and switch states are not refreshed.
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
                #region ClickName
                if (UserId.MyProperty != "")
                {
                    FunctionLogin function = new FunctionLogin();
                    // Not awaited, so RefreshData and the switch updates run straight after this
                    // call starts.
                    function.ShowNavigationLogin_SavePage(Navigation, _NamePage);
                    RefreshData();
                    bioSwitch.IsToggled = BiometricAuth.MyProperty;
                    hasLog.IsVisible = true;

                    notHasLog.IsVisible = false;
                }
                else
                {
                    hasLog.IsVisible = false;
                    notHasLog.IsVisible = true;

                }
                // Restores the notification switch for logged-in and logged-out users alike. A
                // change here re-runs NotiSwitch_Toggled.
                notiSwitch.IsToggled = CheckNotiSwitch.MyProperty;
                #endregion


            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously up to whatever loadAccountHome does.
        /// </summary>
        private async void RefreshData()
        {
            loadAccountHome();
        }

        /// <summary>
        /// Fetches the terms-and-conditions site entry from the consent service and opens
        /// TermsLaunchPage with the first returned item. Any exception is swallowed, and FlagClick
        /// is reset after the try block in both cases.
        /// </summary>
        private async void Terms_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else if (FlagClick == true)
            {
                FlagClick = false;

                try
                {
                    // Exactly one identifier is sent. A logged-out user is identified by DeviceId
                    // as AuthId, a logged-in user by UserId as NameId; for example, an empty user
                    // id gives AuthId = device id and NameId = null.
                    ConsentServiceRequestModel param = new ConsentServiceRequestModel()
                    {
                        AppCode = "HAPPY_LIFE",
                        SiteCode = "HL_TermCon",
                        AuthId = String.IsNullOrWhiteSpace(UserId.MyProperty) ? DeviceId.MyProperty : null,
                        NameId = !String.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null,
                        ConsentCode = null
                    };

                    string jsonDocs = await publicClassApi.PostDataConsentApiAsync(
                    publicClassApi.UrlApiHappyService, "lornevia/ConsentService/GetSiteCode", param);

                    JObject jsonDoc = JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        // A JSON boolean true converts with ToString() to "True", which is the
                        // only status that continues.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            if (jsonDoc["output"].Contains("ErrorMessage"))
                            {
                                // An error-shaped output is deserialized into a single model but
                                // otherwise ignored, so the tap produces no visible result.
                                var dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            }
                            else
                            {
                                if (!String.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                                {
                                    // A successful output is expected to be a list. An empty list
                                    // gives a null FirstOrDefault, so no page is pushed.
                                    var dts = JsonConvert.DeserializeObject<IEnumerable<ConsentServiceResponseModel>>(jsonDoc["output"].ToString());
                                    if (dts != null)
                                    {
                                        var dt = dts.FirstOrDefault();
                                        if (dt != null)
                                        {
                                            await Navigation.PushAsync(new TermsPrivacyConsent.TermsLaunchPage(dt));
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

                FlagClick = true;
            }
        }

        /// <summary>
        /// Opens PopupTC with "Privacy" as a normal navigation page, without animation.
        /// </summary>
        private async void Privacy_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else if (FlagClick == true)
            {
                FlagClick = false;
                await Navigation.PushAsync(new TermsPrivacyConsent.PopupTC("Privacy"), false);
                FlagClick = true;
            }
        }

        /// <summary>
        /// Logged-in users are routed through FunctionLogin with "ConsentPage". Logged-out users
        /// open ConsentMainPage directly.
        /// </summary>
        private async void Consent_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else if (FlagClick == true)
            {
                FlagClick = false;

                if (!String.IsNullOrWhiteSpace(UserId.MyProperty))
                {
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, "ConsentPage");
                }
                else
                {
                    await Navigation.PushAsync(new TermsPrivacyConsent.ConsentMainPage(), false);
                }


                FlagClick = true;
            }
        }

        private async void Tutorial_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else if (FlagClick == true)
            {
                FlagClick = false;

                await Navigation.PushAsync(new Tutorials.TutorialMainPage(), false);

                FlagClick = true;
            }
        }

        /// <summary>
        /// Sends the user id as accessToken to the account deletion endpoint and branches on the
        /// returned StatusUser. Failures of the request or parsing are shown as an alert carrying
        /// the exception message.
        /// </summary>
        private async void RemoveAccount_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else if (FlagClick == true)
            {
                FlagClick = false;

                try
                {


                    AccountDeletionModel param = new AccountDeletionModel()
                    {
                        accessToken = !String.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null
                    };

                    string jsonDocs = await publicClassApi.PostDataConsentApiAsync(
                    publicClassApi.UrlApiHappyService, "lornevia/AccountDeletion", param);

                    JObject jsonDoc = JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            if (jsonDoc["output"].Contains("ErrorMessage"))
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด " + jsonDoc["output"].Contains("ErrorMessage").ToString(), "ตกลง");
                            }
                            else
                            {
                                if (!String.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                                {
                                    var dts = JsonConvert.DeserializeObject<Model.TokenTicketResponse>(jsonDoc["output"].ToString());
                                    // "NF" leads to an account-not-found alert, followed by the
                                    // same sequence as the full logout: notification cleanup,
                                    // device unregister, session clear, MAS topic subscription and
                                    // the login popup. The page is then popped.
                                    if (dts.StatusUser.ToString() == "NF")
                                    {
                                        await DisplayAlert("แจ้งเตือน", "ไม่พบบัญชีผู้ใช้งานของท่าน", "ตกลง");

                                        if (Device.RuntimePlatform == "Android") DependencyService.Get<IStartNotiConfig>().StopNotiConfig();
                                        await FirebasePushNotification.UnregisterDevice();

                                        ForceLogOut.ForceLogOutFunc();

                                        FirebasePushNotification.SubScribeMASTopic();

                                        MainControl.ChangeBadge();
                                        PopupLoginPage Nav = new PopupLoginPage(0, "NewMenuPage");
                                        await Navigation.PushPopupAsync(Nav);
                                        await Navigation.PopAsync(false);
                                    }
                                    else if (dts.StatusUser.ToString() == "FD")
                                    {
                                        // "FD" passes the deserialized response on to the
                                        // RemoveAccount page.
                                        await Navigation.PushAsync(new RemoveAccount(dts));
                                    }
                                    else
                                    {
                                        // Any other StatusUser shows a try-again-later alert and
                                        // leaves the session untouched.
                                        await DisplayAlert("แจ้งเตือน", "ไม่พบบัญชีผู้ใช้งานของท่าน กรุณาลองใหม่ภายหลัง", "ตกลง");

                                    }
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด " + jsonDoc["output"].Contains("ErrorMessage").ToString(), "ตกลง");
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด " + ex.Message, "ตกลง");
                }


                // Reached after both success and caught failure, so the guard is always released
                // once the request finishes.
                FlagClick = true;
            }

        }
    }
}
