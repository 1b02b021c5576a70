using System;
using System.Threading.Tasks;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using WindowSoftInputModeAdjust = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust;

namespace CustomerApp
{
    public partial class App : Application
    {
        public static string key = "dataKey";
        public static string keyUserId = "keyUserId";
        public static string keyUserPin = "keyUserPin";
        public static string keyUserType = "keyUserType";
        public static string keyUserLoginTime = "keyUserLoginTime";
        public static string keyExFlag = "keyExFlag";
        public static string keyDateTimeNow = "keyDateTimeNow";
        public static string WidthDeviceId = "WidthDeviceId";
        public static string keyPrivilegeID = "keyPrivilegeID";
        public static string checkFirstAllowPermission = "checkFirstAllowPermission";
        public static string checkForceLogout = "checkForceLogout";
        public static string checkNotiSwitch = "checkNotiSwitch";
        public static string badgeNumber = "badgeNumber";
        public static string deviceId = "deviceId";
        public static string biometricAuth = "biometricAuth";
        public static string tutorialVersion = "tutorialVersion";
        public static string privacyId = "privacyId";
        public static string keyFullName = "keyFullName";
        public static string keyTierLevel = "keyTierLevel";
        public static string keyTierName = "keyTierName";
        public static string keyPrivilegeIdDetail = "keyPrivilegeIdDetail";
        
        public static string callcenterPhoneNumber = "020000000";

        public const bool IsProduction = true;
        public const string MessageNotLogin = "คุณยังไม่ได้ Login เข้าสู่ระบบ\nกรุณา Login เข้าสู่ระบบก่อนใช้งาน";

        public const bool ULProduction = true;

        private IEventTracker eventTracker;
        public static bool chkAllo { get; set; }

        private string iosFont = "dbozonex";
        private string androidFont = "fonts/dbozonex.ttf#dbozonex.ttf";
        private string iosFontBD = "DB Ozone X";
        private string androidFontBD = "fonts/dbozonexbd.ttf#dbozonexbd.ttf";
        private string iosFontBarCode = "code128";
        private string androidFontBarCode = "fonts/code128.ttf#code128.ttf";



        public App()
        {
            InitializeComponent();

            this.eventTracker = DependencyService.Get<IEventTracker>(DependencyFetchTarget.GlobalInstance);

            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {
                AddResourcesiOSTablet();
            }
            else if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone)
            {
                AddResourcesiOSPhone();
            }
            else if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
            {
                AddResourcesAndroidTablet();
            }
            else if (Device.RuntimePlatform == Device.Android && (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Watch || Device.Idiom == TargetIdiom.Unsupported || Device.Idiom == TargetIdiom.TV))
            {
                AddResourcesAndroidPhone();
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(this, WindowSoftInputModeAdjust.Resize);
            }

            Xamarin.Forms.Application.Current.MainPage = new CustomNavigationPage(new LandingPage());
        }

        private void AddResourcesAndroidPhone()
        {
            Style labelStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 17
                      }
                   }
            };
            this.Resources.Add("labelStyle", labelStyle);

            Style labelBoldStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 17
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                   }
            };
            this.Resources.Add("labelBoldStyle", labelBoldStyle);

            Style labelHeaderStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 20
                      }
                   }
            };
            this.Resources.Add("labelHeaderStyle", labelHeaderStyle);

            Style labelHeaderBoldStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 20
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                    }
            };
            this.Resources.Add("labelHeaderBoldStyle", labelHeaderBoldStyle);

            Style labelTitleIconNavBarStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 23
                      }
                    }
            };
            this.Resources.Add("labelTitleIconNavBarStyle", labelTitleIconNavBarStyle);

            Style labelTitleNavBarStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 25
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                    }
            };
            this.Resources.Add("labelTitleNavBarStyle", labelTitleNavBarStyle);

            Style labelTitleStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 25
                      }
                    }
            };
            this.Resources.Add("labelTitleStyle", labelTitleStyle);

            Style labelBacodeStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFontBarCode
                      },
                       new Setter {
                         Property = Label.FontSizeProperty,
                         Value = 25
                      }
                    }
            };
            this.Resources.Add("labelBacodeStyle", labelBacodeStyle);

            Style buttonStyle = new Style(typeof(Button))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      }
                   }
            };
            this.Resources.Add("buttonStyle", buttonStyle);

        }

        private void AddResourcesAndroidTablet()
        {
            Style labelStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 20
                      }
                   }
            };
            this.Resources.Add("labelStyle", labelStyle);

            Style labelBoldStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 20
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                   }
            };
            this.Resources.Add("labelBoldStyle", labelBoldStyle);

            Style labelHeaderStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 30
                      }
                   }
            };
            this.Resources.Add("labelHeaderStyle", labelHeaderStyle);

            Style labelHeaderBoldStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 30
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                    }
            };
            this.Resources.Add("labelHeaderBoldStyle", labelHeaderBoldStyle);

            Style labelTitleIconNavBarStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 26
                      }
                    }
            };
            this.Resources.Add("labelTitleIconNavBarStyle", labelTitleIconNavBarStyle);

            Style labelTitleNavBarStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 30
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                    }
            };
            this.Resources.Add("labelTitleNavBarStyle", labelTitleNavBarStyle);

            Style labelTitleStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 28
                      }
                    }
            };
            this.Resources.Add("labelTitleStyle", labelTitleStyle);


            Style labelBacodeStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFontBarCode
                      },
                       new Setter {
                         Property = Label.FontSizeProperty,
                         Value = 28
                      }
                    }
            };
            this.Resources.Add("labelBacodeStyle", labelBacodeStyle);

            Style buttonStyle = new Style(typeof(Button))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = androidFont
                      }
                   }
            };
            this.Resources.Add("buttonStyle", buttonStyle);

        }

        private void AddResourcesiOSPhone()
        {
            Style labelStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 17
                      }
                   }
            };
            this.Resources.Add("labelStyle", labelStyle);

            Style labelBoldStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 17
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                   }
            };
            this.Resources.Add("labelBoldStyle", labelBoldStyle);

            Style labelHeaderStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 20
                      }
                   }
            };
            this.Resources.Add("labelHeaderStyle", labelHeaderStyle);

            Style labelHeaderBoldStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 20
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                    }
            };
            this.Resources.Add("labelHeaderBoldStyle", labelHeaderBoldStyle);

            Style labelTitleIconNavBarStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 23
                      }
                    }
            };
            this.Resources.Add("labelTitleIconNavBarStyle", labelTitleIconNavBarStyle);

            Style labelTitleNavBarStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 25
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                    }
            };
            this.Resources.Add("labelTitleNavBarStyle", labelTitleNavBarStyle);

            Style labelTitleStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 25
                      }
                    }
            };
            this.Resources.Add("labelTitleStyle", labelTitleStyle);

            Style labelBacodeStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFontBarCode
                      },
                       new Setter {
                         Property = Label.FontSizeProperty,
                         Value = 25
                      }
                    }
            };
            this.Resources.Add("labelBacodeStyle", labelBacodeStyle);


            Style buttonStyle = new Style(typeof(Button))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      }
                   }
            };
            this.Resources.Add("buttonStyle", buttonStyle);

        }

        private void AddResourcesiOSTablet()
        {
            Style labelStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 20
                      }
                   }
            };
            this.Resources.Add("labelStyle", labelStyle);

            Style labelBoldStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 20
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                   }
            };
            this.Resources.Add("labelBoldStyle", labelBoldStyle);

            Style labelHeaderStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 30
                      }
                   }
            };
            this.Resources.Add("labelHeaderStyle", labelHeaderStyle);

            Style labelHeaderBoldStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 30
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                    }
            };
            this.Resources.Add("labelHeaderBoldStyle", labelHeaderBoldStyle);

            Style labelTitleIconNavBarStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 26
                      }
                    }
            };
            this.Resources.Add("labelTitleIconNavBarStyle", labelTitleIconNavBarStyle);

            Style labelTitleNavBarStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFontBD
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 30
                      },
                        new Setter {
                         Property = Label.FontAttributesProperty,
                         Value = "Bold"
                      }
                    }
            };
            this.Resources.Add("labelTitleNavBarStyle", labelTitleNavBarStyle);

            Style labelTitleStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      },
                        new Setter
                      {
                         Property = Label.FontSizeProperty,
                         Value = 28
                      }
                    }
            };
            this.Resources.Add("labelTitleStyle", labelTitleStyle);

            Style labelBacodeStyle = new Style(typeof(Label))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFontBarCode
                      },
                       new Setter {
                         Property = Label.FontSizeProperty,
                         Value = 28
                      }
                    }
            };
            this.Resources.Add("labelBacodeStyle", labelBacodeStyle);

            Style buttonStyle = new Style(typeof(Button))
            {
                Setters = {
                      new Xamarin.Forms.Setter {
                         Property = Label.FontFamilyProperty,
                         Value = iosFont
                      }
                   }
            };
            this.Resources.Add("buttonStyle", buttonStyle);

        }

        protected override async void OnStart()
        {
            eventTracker.SendEvent("application_start");
            FirebasePushNotification.Init();
            try
            {
                await CheckDevice();
                if (!DeviceId.MyProperty.IsNotNull())
                {
                    DeviceId.MyProperty = Guid.NewGuid().ToString();
                }
                Task taskAppversion = ApplicationVersion();
                Task taskCustomerTier = Utility.GetDataCustomerTier(false);
            }
            catch (Exception ex)
            {
                Task taskSendLog = publicClassApi.SendLogSentry("application-start", ex, null);
                await MainPage.DisplayAlert("Error", ex.Message, "ตกลง");
            }
        }

        public static void ChangeBadge()
        {
            if (DeviceId.MyProperty.IsNotNull())
            {
                MainControl.ChangeBadge();
            }
        }

        async Task CheckDevice()
        {
            try
            {
                if (DependencyService.Get<IHardwareSecurity>().IsJailBreaked())
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Current.MainPage.DisplayAlert("แจ้งเตือน", "แอพนี้ห้ามเปิดจาก เครื่อง root", "ตกลง");
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    });
                }
                else if (DependencyService.Get<IHardwareSecurity>().IsInEmulator() && !IsProduction)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Current.MainPage.DisplayAlert("แจ้งเตือน", "แอพนี้ห้ามเปิดจาก Emulator", "ตกลง");
                        System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                    });
                }
            }
            catch
            {
            }
        }

        protected override void OnSleep()
        {
            eventTracker.SendEvent("application_sleep");
            UserLoginTime.Delete();
        }

        protected override void OnResume()
        {
            eventTracker.SendEvent("application_resume");
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    Task taskAppversion = ApplicationVersion();
                    Task taskCustomerTier = Utility.GetDataCustomerTier(false);
                }
                catch (Exception ex)
                {
                    Task taskSendLog = publicClassApi.SendLogSentry("application-resume", ex, null);
                    await MainPage.DisplayAlert("Error", ex.Message, "ตกลง");
                }
            });
        }

        async Task ApplicationVersion_SystemMaintenance()
        {
            try
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                }

                Task<ResultApplicationMaintenance> taskSystemMaintenance = publicClassApi.CheckApplicationMaintenance();
                Task<ResultApplicationVersion> taskCheckVersion = publicClassApi.CheckApplicationVersion();
                await Task.WhenAll(taskSystemMaintenance, taskCheckVersion);
                ResultApplicationMaintenance resultSystemMaintenance = taskSystemMaintenance.Result;
                ResultApplicationVersion resultCheckVersion = taskCheckVersion.Result;
                if (resultSystemMaintenance != null && resultSystemMaintenance.systemMaintenance && resultSystemMaintenance.message_th.IsNotNull() && resultSystemMaintenance.message_en.IsNotNull())
                {
                    await PopupNavigation.Instance.PushAsync(new Views.PopupSystemMaintenance(resultSystemMaintenance));
                }
                else
                {
                    if (resultCheckVersion != null && resultCheckVersion.NewVersion)
                    {
                        string storeName = Device.RuntimePlatform == Device.Android ? "Google Play Store" : "App Store";
                        if (resultCheckVersion.ForceUpdate)
                        {
                            await MainPage.DisplayAlert("New Version", "You need to update LORNEVIA Easy Click to the latest version.\r\nPlease go to " + storeName + " to update.", "OK");
                            if (resultCheckVersion.Url.IsNotNull())
                                await Utility.OpenExternalBrowser(resultCheckVersion.Url);
                            System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                        }
                        else
                        {
                            await MainPage.DisplayAlert("New Version", "You need to update LORNEVIA Easy Click to the latest version.\r\nPlease go to " + storeName + " to update.", "OK");
                            if (resultCheckVersion.Url.IsNotNull())
                                await Utility.OpenExternalBrowser(resultCheckVersion.Url);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await MainPage.DisplayAlert("Error", ex.Message, "ตกลง");
            }
        }

        async Task ApplicationVersion()
        {
            try
            {
                Task<ResultApplicationVersion> taskCheckVersion = publicClassApi.CheckApplicationVersion();
                await Task.WhenAll(taskCheckVersion);
                ResultApplicationVersion resultCheckVersion = taskCheckVersion.Result;
                if (resultCheckVersion != null && resultCheckVersion.NewVersion)
                {
                    string storeName = Device.RuntimePlatform == Device.Android ? "Google Play Store" : "App Store";
                    if (resultCheckVersion.ForceUpdate)
                    {
                        await MainPage.DisplayAlert("New Version", "You need to update LORNEVIA Happy Life to the latest version.\r\nPlease go to " + storeName + " to update.", "OK");
                        if (resultCheckVersion.Url.IsNotNull())
                            await Utility.OpenExternalBrowser(resultCheckVersion.Url);
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                    else
                    {
                        await MainPage.DisplayAlert("New Version", "You need to update LORNEVIA Happy Life to the latest version.\r\nPlease go to " + storeName + " to update.", "OK");
                        if (resultCheckVersion.Url.IsNotNull())
                            await Utility.OpenExternalBrowser(resultCheckVersion.Url);
                    }
                }
            }
            catch (Exception ex)
            {
                await MainPage.DisplayAlert("Error", ex.Message, "ตกลง");
            }
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            Task taskDeepLink = OnAppLinkReceived(uri);
        }

        public async Task OnAppLinkReceived(Uri uriDeepLink)
        {
            eventTracker.SendEvent("application_deeplink_open");
            Task openDeepLink = AppLinkFunction.RedirectPages(false, uriDeepLink.ToString());
        }
    }
}
