/*
 * Static helpers for the customer app, most of them reading or writing shared MyProperty values.
 * Login state and the customer token come from UserId.MyProperty. The passcode re-check timing
 * comes from UserLoginTime.MyProperty, stored as tick counts. GetDataCustomerTier fetches the tier
 * from the API into FullName, TierLevel and TierName. IsShowCustomerTier, the label method and the
 * two tier-image methods then read those values, so they reflect server data only after a
 * successful fetch. Other helpers report platform and device details, build Firebase analytics
 * parameters, preview PDFs, trigger haptic feedback and open URLs in an external or in-app
 * browser.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CustomerApp.Utilitys
{
    public class Utility
    {

        /// <summary>
        /// A tick is 100 ns, so 10,000,000 ticks make a second, and 18,000,000,000 ticks make 1,800
        /// seconds.
        /// </summary>
        const long AddTickWantVerifyPasscode = 18000000000; // 30 Min.

        //Check InternetConnection
        public static bool CheckInternetConnection()
        {
            // Only full internet access counts; None, Local and ConstrainedInternet all return
            // false.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Check Customer Login 
        public static bool CheckCustomerLogin()
        {
            // Login is judged solely by whether a UserId value is present, not by checking it with
            // the server.
            if (UserId.MyProperty.IsNotNull())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Get Customer Token
        public static String GetCustomerToken()
        {
            // Unlike GetCustomerTokenOrNull, a missing token throws here, so callers that require
            // a token stop early.
            if (UserId.MyProperty.IsNotNull())
            {
                return UserId.MyProperty.Trim();
            }
            else
            {
                throw new Exception("ไม่พบ CustomerToken" + Environment.NewLine + "กรุณา Login เข้าระบบอีกครั้ง");
            }
        }

        //Check Last Passcode Verify 
        public static bool CheckLastPasscodeVerify()
        {
            // Only checks that a timestamp exists; GetLastPasscodeVerify can still throw if it is
            // not numeric.
            if (UserLoginTime.MyProperty.IsNotNull())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Get Last Passcode Verify
        public static long GetLastPasscodeVerify()
        {
            if (UserLoginTime.MyProperty.IsNotNull())
            {
                long LongOut;
                // Parsing the ToString form accepts the stored value whatever its type, as long as
                // it prints as a whole number.
                if (long.TryParse(UserLoginTime.MyProperty.ToString(), out LongOut))
                {
                    return LongOut;
                }
                else
                {
                    throw new Exception("ข้อมูล Last PasscodeVerify" + Environment.NewLine + "ไม่ถูกต้อง กรุณาลองใหม่อีกครั้ง");
                }
            }
            else
            {
                throw new Exception("ไม่พบข้อมูล Last PasscodeVerify" + Environment.NewLine + "กรุณาลองใหม่อีกครั้ง");
            }
        }

        //Check Request PasscodeVerify 
        public static bool CheckRequestPasscodeVerify()
        {
            // With no stored time, the passcode is always requested. Otherwise the stored value
            // must be UTC ticks, since it is compared with DateTime.UtcNow.Ticks.
            if (CheckLastPasscodeVerify())
            {
                // A non-numeric stored time throws from here, and the exception propagates out of
                // this check.
                long LastPasscodeVerify = Utility.GetLastPasscodeVerify();
                long CurrentTick = long.Parse(DateTime.UtcNow.Ticks.ToString());
                long passcodeTick = LastPasscodeVerify + AddTickWantVerifyPasscode;
                // Strictly greater than is required: with last = T, now = T + 18,000,000,000
                // returns false, one tick later returns true.
                if (passcodeTick < CurrentTick)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        //Get Customer Token Or Null
        public static String GetCustomerTokenOrNull()
        {
            if (UserId.MyProperty.IsNotNull())
            {
                return UserId.MyProperty.Trim();
            }
            else
            {
                return null;
            }
        }

        //Get Platform 
        public static String GetPlatform()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                return "I";
            }
            else if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                return "A";
            }
            else
            {
                return "O";
            }
        }

        //Get Device Information
        public static DeviceInformation GetDeviceInfo()
        {
            try
            {
                DeviceInformation DeviceInfo = new DeviceInformation();
                DeviceInfo.Platform = Utility.GetPlatform();
                DeviceInfo.Brand = Xamarin.Essentials.DeviceInfo.Manufacturer;
                DeviceInfo.Model = Xamarin.Essentials.DeviceInfo.Model;
                DeviceInfo.OSVersion = Xamarin.Essentials.DeviceInfo.VersionString;
                DeviceInfo.DeviceId = null;
                DeviceInfo.DeviceIdiom = Xamarin.Essentials.DeviceInfo.Idiom.ToString();
                DeviceInfo.AppVersion = AppInfo.VersionString;
                DeviceInfo.AppBuildNo = AppInfo.BuildString;
                return DeviceInfo;
            }
            catch (Exception e)
            {
                // Any failure reading device or app info is replaced by this one exception, and
                // the inner exception is not attached.
                throw new Exception("ไม่สามารถดึงข้อมูล Device Information ได้กรุณาใหม่อีกครั้ง!");
            }

        }

        //GetDataCustomerTier
        public static async Task GetDataCustomerTier(bool Flag_ThrowException = true)
        {
            try
            {
                // When nobody is logged in, the call does nothing and the shared tier values keep
                // whatever they held.
                if (CheckCustomerLogin())
                {
                    ResultCustomerTier customerTier = await publicClassApi.GetDataCustomerTier();
                    // The shared values change only when name, tier name and a positive level are
                    // all present. A partial or empty result leaves the earlier values in place.
                    if (customerTier != null && customerTier.CustomerName.IsNotNull() && customerTier.TierName.IsNotNull() && customerTier.TierLevel > 0)
                    {
                        FullName.MyProperty = customerTier.CustomerName;
                        TierLevel.MyProperty = customerTier.TierLevel;
                        TierName.MyProperty = customerTier.TierName;
                    }
                }
            }
            catch
            {
                // With Flag_ThrowException false, API errors are swallowed and the caller
                // continues as if no tier data arrived.
                if (Flag_ThrowException)
                {
                    throw;
                }
            }
        }

        //IsShowCustomerTier
        public static bool IsShowCustomerTier()
        {
            // Mirrors the check that GetDataCustomerTier applies before storing, so this is true
            // only after a complete tier has been stored.
            if (FullName.MyProperty.IsNotNull() && TierName.MyProperty.IsNotNull() && TierLevel.MyProperty > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //LabelCustomerTier_CustomerName
        public static String LabelCustomerTier_CustomerName()
        {
            return "คุณ" + FullName.MyProperty;
        }

        //ImageCustomerTier_TierName
        public static ImageSource ImageCustomerTier_TierName()
        {
            String PathResource = "";
            // Levels 1 to 6 and 99 map to image files. Level 0 and any other value leave the path
            // empty, which is then passed to ImageSource.FromFile.
            switch (TierLevel.MyProperty)
            {
                case 6:
                    {
                        PathResource = "logoT6_IndigoSapphire.png";
                        break;
                    }

                case 5:
                    {
                        PathResource = "logoT5_IndigoSky.png";
                        break;
                    }

                case 4:
                    {
                        PathResource = "logoT4_IndigoAqua.png";
                        break;
                    }

                case 3:
                    {
                        PathResource = "logoT3_BluePremier.png";
                        break;
                    }

                case 2:
                    {
                        PathResource = "logoT2_BlueStandard.png";
                        break;
                    }

                case 1:
                    {
                        PathResource = "logoT1_BlueClassic.png";
                        break;
                    }
                case 99:
                    {
                        PathResource = "logoT99_Welcome.png";
                        break;
                    }

                case 0:
                    {
                        PathResource = "";
                        break;
                    }
            }
            return ImageSource.FromFile(PathResource);
        }

        //ImageCustomerTier_TierCard
        public static ImageSource ImageCustomerTier_TierCard()
        {
            String PathResource = "";
            // Uses the same level mapping as ImageCustomerTier_TierName, but picks card images
            // instead of logos.
            switch (TierLevel.MyProperty)
            {
                case 6:
                    {
                        PathResource = "CardT6_IndigoSapphire.png";
                        break;
                    }

                case 5:
                    {
                        PathResource = "CardT5_IndigoSky.png";
                        break;
                    }

                case 4:
                    {
                        PathResource = "CardT4_IndigoAqua.png";
                        break;
                    }

                case 3:
                    {
                        PathResource = "CardT3_BluePremier.png";
                        break;
                    }

                case 2:
                    {
                        PathResource = "CardT2_BlueStandard.png";
                        break;
                    }

                case 1:
                    {
                        PathResource = "CardT1_BlueClassic.png";
                        break;
                    }
                case 99:
                    {
                        PathResource = "CardT99_Welcome.png";
                        break;
                    }
                case 0:
                    {
                        PathResource = "";
                        break;
                    }
            }
            return ImageSource.FromFile(PathResource);
        }

        //Customer Is TierWelcome
        public static Boolean CustomerIsTierWelcome()
        {
            // Only level 99 counts; every other value, including 0, returns false.
            if (TierLevel.MyProperty == 99)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Set Firebase Analytic Param
        public static Dictionary<string, string> SetFirebaseAnalyticParam
        (
            String action = null, String screen_name = null, String policy = null, String gender = null, String room_rate = null, String province = null, String custom = null, String logintype = null, String planName = null, String screenName = null,
            String screenClass = null, String payment = null, String Content = null, String ContentType = null, String hospitalname = null
        )
        {
            // When action is missing, Content or else screenName becomes the action, and
            // screenName is replaced by ContentType or else screenClass. For example, action null,
            // Content "buy" and ContentType "home" give event_action "buy". The screen label then
            // becomes "screen-home".
            if (action == null) { action = Content ?? screenName; screenName = ContentType ?? screenClass; }
            // event_action is always present, even when it ends up null.
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "event_action", action },
            };
            // Each pair here is an alias: the first name wins and the second fills in only when
            // the first is null.
            screen_name = screen_name ?? screenName;
            policy = policy ?? payment;
            custom = custom ?? hospitalname;
            // event_label has a fixed precedence. custom overrides policy, which overrides screen.
            // With screen_name "home", payment "card" and hospitalname "X" the label ends as "X".
            if (screen_name.IsNotNull()) { param.Add("event_label", "screen-" + screen_name); }
            if (planName.IsNotNull()) { param.Add("plan_name", planName); }
            // The indexer is used instead of Add, so overwriting a label already set for the
            // screen cannot throw a duplicate-key exception.
            if (policy.IsNotNull()) { param["event_label"] = "policy-" + policy; }
            if (custom.IsNotNull()) { param["event_label"] = custom; }
            if (gender.IsNotNull()) { param.Add("gender", gender ?? ""); }
            if (room_rate.IsNotNull()) { param.Add("room_rate", room_rate ?? ""); }
            if (province.IsNotNull()) { param.Add("province", province ?? ""); }
            if (logintype.IsNotNull()) { param.Add("log_in_type", logintype ?? ""); }
            return param;
        }

        /// <summary>
        /// Opens the PDF preview.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="contentType">Content type.</param>
        /// <param name="stream">Stream.</param>
        /// <param name="context">Context.</param>
        public static async Task PDFPreview(string fileName, string contentType, System.IO.MemoryStream stream, PDFOpenContext context)
        {
            try
            {
                // Android goes through the DependencyService implementation, while every other
                // platform uses the plugin's shared Current instance.
                if (Device.RuntimePlatform == Device.Android)
                {
                    IPDFSaveAndOpen pdfViewer = DependencyService.Get<IPDFSaveAndOpen>();
                    await pdfViewer.SaveAndView(fileName, contentType, stream, context);
                }
                else
                {
                    await CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView(fileName, contentType, stream, context);
                }
            }
            catch
            {
                throw;
            }
        }

        //DeviceHapticFeedback
        public static async Task DeviceHapticFeedback()
        {
            try
            {
                // Failures, including an unsupported device, are swallowed so a missing vibrator
                // never breaks the caller. Nothing is awaited, so the returned task is already
                // complete.
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Feature not supported on device 
            }
            catch (Exception ex)
            {
                // Other error has occurred. 
            }
        }

        //OpenExternalBrowser
        public static async Task OpenExternalBrowser(String url)
        {
            if (url.IsNotNull())
            {
                // new Uri throws for a relative or malformed string, and that exception escapes
                // before any browser is tried.
                Uri uri = new Uri(url);
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    try
                    {
                        try
                        {
                            // On Android, a failed external-browser launch falls back to Launcher,
                            // and only if both fail is the generic exception thrown.
                            await Browser.OpenAsync(uri, BrowserLaunchMode.External);
                        }
                        catch
                        {
                            await Launcher.OpenAsync(uri);
                        }
                    }
                    catch
                    {

                        throw new Exception("Can't Open Browser with Uri");
                    }

                }
                else
                {
                    // Other platforms have no fallback, so a Browser failure propagates unchanged.
                    await Browser.OpenAsync(uri, BrowserLaunchMode.External);
                }
            }
            else
            {
                // A URL for which IsNotNull fails is rejected before any Uri is built.
                throw new Exception("Url NotFound");
            }
        }

        //OpenInAppBrowser
        public static async Task OpenInAppBrowser(String url)
        {
            if (url.IsNotNull())
            {
                Uri uri = new Uri(url);
                // SystemPreferred keeps the page inside the app's system browser view, with the
                // title shown and the toolbar tinted #004D9D.
                await Browser.OpenAsync(uri, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = Color.FromHex("#004D9D"),
                    PreferredControlColor = Color.White
                });

                uri = null;
            }
            else
            {
                throw new Exception("Url NotFound");
            }
        }
        /// <summary>
        /// This overload skips the URL null check and Uri parsing, passing the Uri straight to
        /// Browser with the same options.
        /// </summary>
        public static async Task OpenInAppBrowser(Uri uri)
        {
            await Browser.OpenAsync(uri, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = Color.FromHex("#004D9D"),
                PreferredControlColor = Color.White
            });
        }
    }
}
