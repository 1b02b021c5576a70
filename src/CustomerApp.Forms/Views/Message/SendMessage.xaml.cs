/*
 * A Xamarin.Forms page collects a name, email, phone number and message and posts them to a remote
 * service. The constructor builds the page, attaches the send handler and resolves the event
 * tracker. OnAppearing logs the screen name and shows a connectivity popup when offline. The send
 * handler packs the fields into PARAM_SEND_MESSAGE, posts it, and reads a status flag plus a
 * nested output flag from the JSON reply. On success it alerts and pops the page; a failed reply
 * offers a retry, and an exception alerts and pops the page.
 */
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using CustomerApp;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using Plugin.Settings;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp;
using System.Web;

using Rg.Plugins.Popup.Pages;
using CustomerApp.Views;

namespace CustomerApp.Views.Message
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMessage : ContentPage
    {
        /// <summary>
        /// Set in the constructor and used by both the send handler and OnAppearing, so both rely
        /// on construction having run first.
        /// </summary>
        IEventTracker eventTracker;

        public SendMessage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // The helper returns the menu model, which replaces TabMenuModel; it receives this
            // page and the page name "SendMessage".
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "SendMessage", this, true, false, false);

            BtnSendEmail.Clicked += BtnSendEmail_Clicked;

            eventTracker = DependencyService.Get<IEventTracker>();

        }

        private async void BtnSendEmail_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Each tap, including each retry, sends this analytics event before any network
                // work.
                eventTracker.SendEvent("contract_us", Utility.SetFirebaseAnalyticParam("click-message_us", "contract_us_message"));


                PARAM_SEND_MESSAGE cm = new PARAM_SEND_MESSAGE();
                // NAME_ID is sent unchanged, while the other three text fields pass through
                // EncryptQueryString first.
                cm.NAME_ID = UserId.MyProperty;
                cm.FULLNAME = publicClassApi.EncryptQueryString(EntryFullName.Text);
                cm.EMAIL = publicClassApi.EncryptQueryString(EntryEmail.Text);
                cm.MB_PHONE = publicClassApi.EncryptQueryString(EntryTel.Text);
                // The message body is URL-encoded instead of going through EncryptQueryString,
                // unlike the other fields.
                cm.MESSAGE = HttpUtility.UrlEncode(EditorMessage.Text);

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/SendMessage/", cm);
                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // A JSON boolean true converts to the string "True". A missing "status" key
                    // makes ToString throw, which lands in the catch below.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // Output is re-parsed from its text form, so this accepts it either as a
                        // nested JSON object or as a string holding JSON.
                        JToken resource = JToken.Parse(jsonDoc["output"].ToString());
                        if (resource["Successed"].ToString() == "True")
                        {
                            await DisplayAlert("แจ้งเตือน", "ส่งข้อความ สำเร็จ", "OK");
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            bool answer = await DisplayAlert("แจ้งเตือน?", "เกิดข้อผิดพลาดในการส่งข้อความ ต้องการส่งอีกครั้งหรือไม่?", "ส่งอีกครั้ง", "ยกเลิก");
                            if (answer == true)
                            {
                                // Retry reruns the whole handler, which re-reads the current entry
                                // texts and builds a new request.
                                BtnSendEmail_Clicked(sender, e);
                            }
                        }
                    }
                    else
                    {
                        bool answer = await DisplayAlert("แจ้งเตือน?", "เกิดข้อผิดพลาดในการส่งข้อความ ต้องการส่งอีกครั้งหรือไม่?", "ส่งอีกครั้ง", "ยกเลิก");
                        if (answer == true)
                        {
                            BtnSendEmail_Clicked(sender, e);
                        }
                    }
                }
                else
                {
                    bool answer = await DisplayAlert("แจ้งเตือน?", "เกิดข้อผิดพลาดในการส่งข้อความ ต้องการส่งอีกครั้งหรือไม่?", "ส่งอีกครั้ง", "ยกเลิก");
                    if (answer == true)
                    {
                        BtnSendEmail_Clicked(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from encoding, posting or parsing ends here: the user is alerted
                // and the page closes.
                await DisplayAlert("แจ้งเตือน?", "เกิดข้อผิดพลาดในการส่งข้อความ กรูณาลองใหม่ภายหลัง", "ตกลง");
                await Navigation.PopAsync();
            }
        }

        #region "Refresh Data"
        void RefreshData()
        {

        }
        #endregion

        #region "onAppearing"

        protected override async void OnAppearing()
        {
            eventTracker.SetScreenName("contract_us_message");

            base.OnAppearing();

            // When CheckConnect returns false, a PopUpInternetPage is pushed and RefreshData is
            // skipped.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                RefreshData();
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

        }
        #endregion

        /// <summary>
        /// Carries the request values. All five are strings filled by the send handler just before
        /// posting.
        /// </summary>
        public class PARAM_SEND_MESSAGE
        {
            public string EMAIL { get; set; }
            public string FULLNAME { get; set; }
            public string MB_PHONE { get; set; }
            public string MESSAGE { get; set; }
            public string NAME_ID { get; set; }
        }

    }
}
