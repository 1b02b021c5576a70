/*
 * Lets the user check or change their email address and ask the server to send a loan form to it,
 * reporting the outcome through alerts. Each time the page appears and a connection is found,
 * RefreshData loads the stored address into a read-only label and an editable entry. A
 * pencil-style image switches between the two. Tapping the send area calls SendMail, which posts
 * the encrypted address. Any failed or rejected send ends in a prompt that can call SendMail
 * again.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsuranceTakeLoanEmail : ContentPage
    {
        /// <summary>
        /// Guards the send tap so the handler only calls SendMail while this is true.
        /// </summary>
        private bool FlagClick = true;
        public InsuranceTakeLoanEmail()
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // The returned model is stored back into TabMenuModel, with "InsuranceTakeLoan" passed
            // in with the page and its Navigation.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsuranceTakeLoan", this, true, false, false);

            StkSend.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // SendMail is async void, so it returns at its first await and the flag is set
                    // back to true right after.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        SendMail();
                        FlagClick = true;
                    }
                })
            });
            ImageeditMail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The image toggles edit mode: label visible means viewing, entry visible
                    // means editing.
                    if (LbMail.IsVisible)
                    {
                        // "-" is the placeholder for no address, so the entry starts empty rather
                        // than holding a literal dash.
                        EnMail.Text = LbMail.Text == "-" ? "" : LbMail.Text;
                        LbMail.IsVisible = false;
                        EnMail.IsVisible = true;
                    }
                    else
                    {
                        // Leaving edit mode with an empty entry restores the "-" placeholder in
                        // the label.
                        if (EnMail.Text == "")
                            LbMail.Text = "-";
                        LbMail.IsVisible = true;
                        EnMail.IsVisible = false;
                    }
                })
            });

            EnMail.TextChanged += EnMail_TextChanged;
        }

        private void EnMail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the label mirroring the entry while the user types, so the label shows the
            // edited value when viewing.
            LbMail.Text = e.NewTextValue;
        }

        private async void SendMail()
        {
            try
            {
                var Em = EnMail.Text != "" ? EnMail.Text : "";
                if (Em != "")
                {
                    await PopupExtension.ShowLoading();

                    var paramSendEmail = new
                    {
                        nameID = PublicClass.UserId.MyProperty,
                        eMail = publicClassApi.EncryptQueryString(Em),
                    };
                    // The address is encrypted before it is sent, and the user ID comes from
                    // PublicClass.UserId.
                    string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/SendLoanFormNew/", paramSendEmail);
                    var jsonDoc = JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        // Success needs both the outer status and the Successed flag inside the
                        // parsed output to equal "True". Only then does the method return early
                        // after popping the page.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            var resource = JToken.Parse(jsonDoc["output"].ToString());
                            if (resource["Successed"].ToString() == "True")
                            {
                                await DisplayAlert("แจ้งเตือน", "ส่งอีเมล สำเร็จ", "OK");
                                await Navigation.PopAsync();
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // No request is sent for an empty address; returning here skips the retry
                    // prompt, though the finally block still runs.
                    await DisplayAlert("แจ้งเตือน", "กรุณาระบุอีเมล", "OK");
                    return;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
            // Reached when a response does not report success on both flags, or after an exception
            // alert. Choosing the retry button runs SendMail again from the start.
            bool answer = await DisplayAlert("แจ้งเตือน?", "เกิดข้อผิดดพลาดในการส่งอีเมล ต้องการส่งอีกครั้งหรือไม่?", "ส่งอีกครั้ง", "ยกเลิก");
            if (answer)
            {
                SendMail();
            }
        }

        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                RequestCIModel paramRequest = new RequestCIModel();
                paramRequest.nameID = PublicClass.UserId.MyProperty;

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/RequestCI/", paramRequest);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        var resource = resourceSer["INFORMATION"];

                        var Mail = resource["EMAIL"].ToString() == "" ? "-" : resource["EMAIL"].ToString();
                        LbMail.Text = Mail;
                        EnMail.Text = Mail;
                    }
                    else
                    {
                        // The server's textError is appended to the alert message when status is
                        // not "True".
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Offline, a popup is pushed instead of loading data. Otherwise data is refreshed only
            // when ShowNavigationLogin returns true. This runs on every appearance, so returning
            // to the page reloads the address.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                if (function.ShowNavigationLogin(Navigation))
                    RefreshData();
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
