/*
 * Connects the app to the Firebase push-notification plugin and to a token-management web
 * endpoint. Init attaches the plugin event handlers once and, depending on
 * PublicClass.CheckNotiSwitch and PublicClass.UserId, subscribes the device to the "mas" topic.
 * RegisterDevice, UnregisterDevice and the token-refresh handler each post a NotiTokenModel to
 * "lornevia/NotiManageToken/" and read the same nested JSON reply. A successful register or
 * unregister changes the topic subscriptions and the shared CheckNotiSwitch flag, which Init reads
 * on its next run. Opening a notification sends the user to a deep link through
 * PublicClass.AppLinkFunction.
 */
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CustomerApp.Utilitys
{
    public class FirebasePushNotification
    {

        /// <summary>
        /// Safe to call repeatedly: each handler is first removed and then added, so calling Init
        /// twice still leaves one subscription per event rather than two.
        /// </summary>
        public static void Init()
        {
            CrossFirebasePushNotification.Current.OnTokenRefresh -= Current_OnTokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationReceived -= Current_OnNotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened -= Current_OnNotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationAction -= Current_OnNotificationAction;
            CrossFirebasePushNotification.Current.OnNotificationDeleted -= Current_OnNotificationDeleted;
            CrossFirebasePushNotification.Current.OnNotificationError -= Current_OnNotificationError;

            CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationReceived += Current_OnNotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened += Current_OnNotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationAction += Current_OnNotificationAction;
            CrossFirebasePushNotification.Current.OnNotificationDeleted += Current_OnNotificationDeleted;
            CrossFirebasePushNotification.Current.OnNotificationError += Current_OnNotificationError;

            // Reads the plugin's current topic list so the subscribe calls below run only when
            // "mas" is not already present.
            var subScribeMasTopic = CrossFirebasePushNotification.Current.SubscribedTopics.Any(f => f == "mas");

            // Subscribes to "mas" in two cases: the switch is on and a user id is set, or the
            // switch is off and no user id is set. For example, switch on with an empty user id,
            // or switch off with a user id, matches neither branch and leaves the topics
            // unchanged.
            if (!subScribeMasTopic && PublicClass.CheckNotiSwitch.MyProperty && !string.IsNullOrWhiteSpace(PublicClass.UserId.MyProperty))
            {
                SubScribeMASTopic();
            }
            else if (!subScribeMasTopic && !PublicClass.CheckNotiSwitch.MyProperty && string.IsNullOrWhiteSpace(PublicClass.UserId.MyProperty))
            {
                SubScribeMASTopic();
            }
        }

        /// <summary>
        /// Re-registers the new token with the server whenever the plugin reports one. This is an
        /// async void event handler, so every failure has to be handled inside it. The catch block
        /// turns it into an alert instead of letting it leave the handler.
        /// </summary>
        async static void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            try
            {
                // Sends nothing unless the IsNotNull check passes for both the user id and the new
                // token. No alert is shown in that case.
                if (PublicClass.UserId.MyProperty.IsNotNull() && e.Token.IsNotNull())
                {
                    // The platform code ("I" for iOS, "A" otherwise), the system code and the
                    // "register" action pass through EncryptQueryString. The token, device id and
                    // user id are set as they are.
                    var paramRequest = new NotiTokenModel
                    {
                        NOTI_TOKEN = e.Token,
                        DEVICE_ID = PublicClass.DeviceId.MyProperty,
                        NAME_ID = PublicClass.UserId.MyProperty,
                        PLATFORM = Device.RuntimePlatform == Device.iOS ? PublicClass.publicClassApi.EncryptQueryString("I") : PublicClass.publicClassApi.EncryptQueryString("A"),
                        SYSTEM = PublicClass.publicClassApi.EncryptQueryString("HPL"),
                        MANAGE_TYPE = PublicClass.publicClassApi.EncryptQueryString("register"),
                    };

                    var jsonDocs = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/NotiManageToken/", paramRequest);

                    // JObject.Parse throws on a null or non-JSON reply rather than returning null.
                    // Such replies therefore end in the catch block, not in the null-check branch
                    // below.
                    var jsonDoc = JObject.Parse(jsonDocs);

                    if (jsonDoc != null)
                    {
                        // The comparison is exact and case-sensitive. A JSON boolean true prints
                        // as "True" and passes, while the string "true" would take the error
                        // branch.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            // The "output" field is parsed a second time. Its text must itself be
                            // a JSON object that holds ProcessResult.Successed and
                            // ProcessResult.ErrorMessage. A missing key raises a null-reference
                            // exception that the catch block reports.
                            var resourceSer = JObject.Parse(jsonDoc["output"].ToString());

                            if (resourceSer != null)
                            {
                                // Successed is lower-cased before comparing, so "True", "TRUE" and
                                // "true" all count as success. On success nothing further happens
                                // here, unlike RegisterDevice.
                                if (resourceSer["ProcessResult"]["Successed"].ToString().ToLower() == "true")
                                {
                                }
                                else
                                {
                                    // Shows the server's own error text. The generic alerts below
                                    // cover a reply whose outer status is not "True".
                                    await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", resourceSer["ProcessResult"]["ErrorMessage"].ToString(), "ตกลง");
                                }
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                    }
                }
            }
            catch (Exception ex)
            {
                // Appends the exception message to the alert text. This needs
                // Application.Current.MainPage to be set when the alert is raised.
                await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + ex.Message, "ตกลง");
                return;
            }
        }

        static void Current_OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {

        }

        /// <summary>
        /// Handles a tap on a notification. The navigation is marshalled to the UI thread because
        /// the plugin may raise this event from another thread.
        /// </summary>
        static void Current_OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Uses the payload's "app-deeplink" value when present. Otherwise it falls
                    // back to the fixed notification link below.
                    if (e.Data.ContainsKey("app-deeplink"))
                    {
                        var openDeepLink = PublicClass.AppLinkFunction.RedirectPages(false, e.Data["app-deeplink"].ToString());
                    }
                    else
                    {
                        var openDeepLink = PublicClass.AppLinkFunction.RedirectPages(false, "sampleapp://app.example/notification/");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from routing are caught and not rethrown. A bad link therefore
                    // does not escape the main-thread callback.
                    var message = ex.Message;
                }
            });
        }

        static void Current_OnNotificationAction(object source, FirebasePushNotificationResponseEventArgs e)
        {

        }

        static void Current_OnNotificationDeleted(object source, FirebasePushNotificationDataEventArgs e)
        {

        }

        static void Current_OnNotificationError(object source, FirebasePushNotificationErrorEventArgs e)
        {

        }

        /// <summary>
        /// Topic helpers that call the plugin directly with a fixed topic name. They do not touch
        /// CheckNotiSwitch or talk to the server.
        /// </summary>
        public static void SubScribeMASTopic()
        {
            CrossFirebasePushNotification.Current.Subscribe("mas");
        }

        public static void UnSubScribeMASTopic()
        {
            CrossFirebasePushNotification.Current.Unsubscribe("mas");
        }

        public static void SubScribeSpecificTopic()
        {
            CrossFirebasePushNotification.Current.Subscribe("specific");
        }

        public static void UnSubScribeSpecificTopic()
        {
            CrossFirebasePushNotification.Current.Unsubscribe("specific");
        }

        /// <summary>
        /// Subscribes to both "specific" and "mas" in one call.
        /// </summary>
        public static void SubScribeDefaultTopic()
        {
            CrossFirebasePushNotification.Current.Subscribe("specific");
            CrossFirebasePushNotification.Current.Subscribe("mas");
        }

        /// <summary>
        /// Removes both topics. UnregisterDevice calls this after the server confirms the deletion.
        /// </summary>
        public static void UnSubScribeAllTopic()
        {
            CrossFirebasePushNotification.Current.Unsubscribe("specific");
            CrossFirebasePushNotification.Current.Unsubscribe("mas");
        }

        /// <summary>
        /// Registers the plugin's current token for the current user, outside the token-refresh
        /// flow. It sends CrossFirebasePushNotification.Current.Token without the null checks that
        /// the refresh handler makes. The reply is read in the same way as in
        /// Current_OnTokenRefresh.
        /// </summary>
        public async static Task RegisterDevice()
        {
            try
            {
                var paramRequest = new NotiTokenModel
                {
                    NOTI_TOKEN = CrossFirebasePushNotification.Current.Token,
                    DEVICE_ID = PublicClass.DeviceId.MyProperty,
                    NAME_ID = PublicClass.UserId.MyProperty,
                    PLATFORM = Device.RuntimePlatform == Device.iOS ? PublicClass.publicClassApi.EncryptQueryString("I") : PublicClass.publicClassApi.EncryptQueryString("A"),
                    SYSTEM = PublicClass.publicClassApi.EncryptQueryString("HPL"),
                    MANAGE_TYPE = PublicClass.publicClassApi.EncryptQueryString("register"),
                };

                var jsonDocs = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/NotiManageToken/", paramRequest);

                var jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        var resourceSer = JObject.Parse(jsonDoc["output"].ToString());

                        if (resourceSer != null)
                        {
                            // Only a confirmed server success adds the "specific" topic and turns
                            // the shared switch on. On failure, topics and the switch stay as they
                            // were.
                            if (resourceSer["ProcessResult"]["Successed"].ToString().ToLower() == "true")
                            {
                                SubScribeSpecificTopic();
                                // Init reads this flag when deciding whether to subscribe to
                                // "mas".
                                PublicClass.CheckNotiSwitch.MyProperty = true;
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", resourceSer["ProcessResult"]["ErrorMessage"].ToString(), "ตกลง");
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + ex.Message, "ตกลง");
                return;
            }
        }

        /// <summary>
        /// Mirror of RegisterDevice with MANAGE_TYPE "delete". The request carries the same token,
        /// device and user fields, so the user id should still be set when this runs.
        /// </summary>
        public async static Task UnregisterDevice()
        {
            try
            {
                var paramRequest = new NotiTokenModel
                {
                    NOTI_TOKEN = CrossFirebasePushNotification.Current.Token,
                    DEVICE_ID = PublicClass.DeviceId.MyProperty,
                    NAME_ID = PublicClass.UserId.MyProperty,
                    PLATFORM = Device.RuntimePlatform == Device.iOS ? PublicClass.publicClassApi.EncryptQueryString("I") : PublicClass.publicClassApi.EncryptQueryString("A"),
                    SYSTEM = PublicClass.publicClassApi.EncryptQueryString("HPL"),
                    MANAGE_TYPE = PublicClass.publicClassApi.EncryptQueryString("delete"),
                };

                var jsonDocs = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/NotiManageToken/", paramRequest);

                var jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        var resourceSer = JObject.Parse(jsonDoc["output"].ToString());

                        if (resourceSer != null)
                        {
                            // On confirmed success it drops both topics and turns the switch off.
                            // Any failure leaves the device subscribed and the switch unchanged.
                            if (resourceSer["ProcessResult"]["Successed"].ToString().ToLower() == "true")
                            {
                                UnSubScribeAllTopic();
                                PublicClass.CheckNotiSwitch.MyProperty = false;
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", resourceSer["ProcessResult"]["ErrorMessage"].ToString(), "ตกลง");
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + ex.Message, "ตกลง");
                return;
            }
        }

        /// <summary>
        /// Request body shared by all three server calls. Only MANAGE_TYPE differs between register
        /// and delete. Each property is a string, and the encrypted ones hold the output of
        /// EncryptQueryString.
        /// </summary>
        private class NotiTokenModel
        {
            /// <summary>
            /// Firebase token: the refresh event's token in Current_OnTokenRefresh, or the plugin's
            /// current token in the other two calls.
            /// </summary>
            public string NOTI_TOKEN { get; set; }

            /// <summary>
            /// Filled from PublicClass.UserId.MyProperty.
            /// </summary>
            public string NAME_ID { get; set; }

            public string DEVICE_ID { get; set; }

            public string SYSTEM { get; set; }

            /// <summary>
            /// Encrypted "I" on iOS and encrypted "A" on any other platform.
            /// </summary>
            public string PLATFORM { get; set; }

            /// <summary>
            /// Encrypted "register" or "delete".
            /// </summary>
            public string MANAGE_TYPE { get; set; }
        }
    }
}
