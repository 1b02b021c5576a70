/*
 * Handles the actions on a payment page: starting a payment, previewing a tapped image, and
 * leaving the page. The pay-now handler logs, waits a second, and then branches by platform. On
 * iOS it pushes a VDO page built from fixed payment parameters. On other platforms it opens a
 * fixed web address in a platform custom tab if the connectivity check passes, and otherwise shows
 * an alert. The back handlers log, wait one second and pop the page, and the hardware back button
 * asks for confirmation in a popup first.
 */
using CustomerApp.Class;
using CustomerApp.Controller;
using CustomerApp.Dependancy;
using CustomerApp.Model;
using CustomerApp.Theme;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsurancePayment : ContentPage
    {
        /// <summary>
        /// Exceptions are caught inside the handler because an async void method would otherwise
        /// raise them outside any awaiting caller.
        /// </summary>
        private async void btnPayNow_Clicked(object sender, EventArgs e)
        {
            try
            {
                MainControl.InsertActivityLog("InsurancePayment", "btnPayNow_Clicked", "");
                await Task.Delay(1000);
                // iOS stays in the app with a pushed page, while every other platform leaves
                // through an external custom tab after a connectivity check.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        await Navigation.PushAsync(new VDO(PolicyNo: "76521303", ProductCode: "001", Url: "https://appdev.kasikornbank.com/partnerpayment/Protected/Payment.aspx?MerchantID=MERCHANT_ID_PLACEHOLDER&PayMethodCD=004&LayoutID=banner.jpg&TransactionID=001_000000076530530k2U&Confirmation=1&TransctionDesc1=Example%20Life%20Insurance%20PartnerA&TransctionDesc2=%u0e36%u0e41%50570807765413%u0e56%u0e39%u0e48%5076530530%u0e3924&TransctionDesc3=765785431534&TransctionDesc4=Quotation%20No.209786541237&Amount=7879.10&Currency=764&ResponseURL=http://payment-result.example/IncomingResult.aspx&BackgroundURL=http://payment-backend.example/Protected/PaymentForSideB.aspx&CustomerName=Test%20Customer&Email=customer@mail.example&PromotionCode=001&Hash=HASH_PLACEHOLDER", Title: "ชำระเบี้ยช่องทาง KKPAY", Message: "ท่านต้องการยืนยันการจ่ายเบี้ยด้วย KKPAY ใช่หรือไม่?", PayType: "KKPAY"));
                        break;
                    default:
                        var NetworkOK = CheckConnectivity.IsConnected();
                        if (NetworkOK)
                        {
                            DependencyService.Get<CustomChromeCustomTab>().InitializeWithStringURl("https://app.streamwide.tv/event/EVENT_ID_PLACEHOLDER/login");
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", MessageModel.NoInternet, "ตกลง");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MainControl.InsertExceptionLog(ex, pageName: "InsurancePayment -> btnPayNow_Clicked");
                await DisplayAlert("แจ้งเตือน", MessageModel.Error, "ตกลง");
            }

        }

        void OpenImg(System.Object sender, System.EventArgs e)
        {
            // The cast assumes this handler is attached only to Image elements, and any other
            // sender throws InvalidCastException.
            var PaySlip = (Image)sender;
            // The preview is assigned the same ImageSource object as the tapped image rather than
            // a new one.
            ImagePreview.Source = PaySlip.Source;
            ModalImagePreview.IsVisible = true;
        }

        void BackPress(System.Object sender, System.EventArgs e)
        {
            // Marshalling to the main thread keeps the log, the delay and the navigation on the UI
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                MainControl.InsertActivityLog("InsurancePayment", "BackPress");
                await Task.Delay(1000);
                await Navigation.PopAsync();
            });
        }

        protected override bool OnBackButtonPressed()
        {
            // The override must return a bool synchronously, so the popup and the navigation run
            // in an async delegate that is invoked immediately and never awaited.
            new Action(async delegate ()
            {
                var result = await PopupNavigation.PushAsync(new CustomPopup("แจ้งเตือน", "ต้องการออกจากหน้าชำระเงินใช่หรือไม่?", MessageModel.ButtonOKCancel, true));

                // A null result from the popup leaves the page open.
                if (result != null)
                {
                    MainControl.InsertActivityLog("InsurancePayment", "BackPress");
                    await Task.Delay(1000);
                    await Navigation.PopAsync();
                }
            })();
            // Returning true always suppresses the default back navigation, so the page closes
            // only through the delegate's PopAsync.
            return true;
        }
    }

}
