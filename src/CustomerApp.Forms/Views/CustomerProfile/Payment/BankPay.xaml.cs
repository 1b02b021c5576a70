/*
 * Loads a bank payment page into a WebView and turns what the WebView loads into app navigation.
 * The constructor picks one of two ways to reach the gateway from the payment model's PAY_OPTION:
 * an HTML form that POSTs the token, or a GET URL built from the model's fields. Navigating
 * catches links using the bank-app URL scheme and hands them to the OS launcher. OnNavigated
 * matches loaded URLs against success and failure paths and pushes PaySuccess. On success it first
 * posts the order data to the policy payment API.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankPay : ContentPage
    {
        /// <summary>
        /// Starts empty and gets its HTML in the constructor. Only the KP/SN/ID branch fills the
        /// placeholder and uses it as the WebView source.
        /// </summary>
        HtmlWebViewSource htmlSource = new HtmlWebViewSource();
        BankPaymentModel _bankPaymentData;

        string PayOpyion;
        /// <summary>
        /// Built once in the constructor and reused by OnNavigated as the request body for
        /// getEpayment.
        /// </summary>
        GetPaymentRefData data_GetPayment= new GetPaymentRefData();
        /// <summary>
        /// Set from AMOUNT_STR only when the API reports status "true". Otherwise it stays an empty
        /// string.
        /// </summary>
        string aMount_Str = "";
        /// <summary>
        /// BankPaymentData must be a non-null BankPaymentModel, because the result of the as-cast
        /// is dereferenced right away when PAY_OPTION is read.
        /// </summary>
        public BankPay(object BankPaymentData)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "BankPay", this);

            htmlSource.Html = "<html><body>[PayMentBody]</body></html>";
            _bankPaymentData = BankPaymentData as BankPaymentModel;

            PayOpyion = _bankPaymentData.PAY_OPTION;
            // The order reference goes through EncryptQueryString, while the token is passed
            // unchanged.
            data_GetPayment = new GetPaymentRefData
            {
                nameID = UserId.MyProperty,
                orderRef= CustomerApp.PublicClass.publicClassApi.EncryptQueryString(_bankPaymentData.orderRef),
                token= _bankPaymentData.token
            };
            var Href = publicClassApi.UrlPaymentGatewayOnline;
            // For example, PAY_OPTION "SN" takes the form POST path, and any other value, such as
            // "CC", takes the query-string URL path.
            if (PayOpyion == "KP"||PayOpyion== "SN" || PayOpyion == "ID")
            {

                // The inline script submits the form as soon as the WebView renders the page, so
                // the gateway receives the token as the POST field "token" with no user action.
                string paymentBody = "<form id='formOnline' name = 'formOnline' method = 'POST' action = '" + Href + "' >" +
                                    "<input type='hidden' id = 'token' name = 'token' value = '"+ data_GetPayment.token + "' />" +
                                    "</form>" +
                                "<script>document.getElementById('formOnline').submit();</script>";
                htmlSource.Html = htmlSource.Html.Replace("[PayMentBody]", paymentBody);
                WebTestHtml.Navigated += OnNavigated;
                WebTestHtml.Navigating += WebTestHtml_Navigating;
                WebTestHtml.HorizontalOptions = LayoutOptions.FillAndExpand;
                WebTestHtml.VerticalOptions = LayoutOptions.FillAndExpand;
                WebTestHtml.MinimumWidthRequest = 100;
                WebTestHtml.MinimumHeightRequest = 100;
                WebTestHtml.Source = htmlSource;

            }
            else
            {
                string encodeUrlID = CustomerApp.PublicClass.publicClassApi.URLPay;
                // PolicyId is appended directly after URLPay, so URLPay must end with the
                // parameter name it fills. For example, PolicyId "P1", option "CC" and amount
                // "100" give URLPay + "P1&PAY_OPTION=CC&amount=100&orderRef=...". This orderRef is
                // the raw one, not the encrypted one.
                TestURL.Text = encodeUrlID + _bankPaymentData.PolicyId + "&PAY_OPTION=" + _bankPaymentData.PAY_OPTION + "&amount=" + _bankPaymentData.amount + "&orderRef=" + _bankPaymentData.orderRef + "&refNo1=" + _bankPaymentData.refNo1 + "&refNo2=" + _bankPaymentData.refNo2;
                TestURL.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The hidden label only holds the built URL. The string is then assigned as the
                // WebView source.
                TestURL.IsVisible = false;

                WebTestHtml.Navigated += OnNavigated;
                WebTestHtml.Navigating += WebTestHtml_Navigating;
                WebTestHtml.HorizontalOptions = LayoutOptions.FillAndExpand;
                WebTestHtml.VerticalOptions = LayoutOptions.FillAndExpand;
                WebTestHtml.MinimumWidthRequest = 100;
                WebTestHtml.MinimumHeightRequest = 100;
                WebTestHtml.Source = TestURL.Text;
            }
           
        }

        /// <summary>
        /// Posts the request data to GetDataPolicyPayment and parses the reply. If status is
        /// "true", it parses "output" again as JSON and reads AMOUNT_STR. Any exception, including
        /// a missing key, is shown in an alert and not rethrown, so the caller always continues.
        /// </summary>
        private async Task getEpayment(object data_GetPayment)
        {
            try
            {

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDataPolicyPayment/", data_GetPayment);


                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc ==  null)
                {
                    await DisplayAlert("แจ้งเตือน", jsonDoc["ErrorMessage"].ToString(), "ตกลง");
                }
                else
                {
                    if (jsonDoc["status"].ToString() == "true")
                    {
                        // "output" is parsed a second time because it arrives as a JSON string
                        // inside the outer object.
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        if (resourceSer != null)
                        {

                            aMount_Str = resourceSer["AMOUNT_STR"].ToString();

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Only URLs containing the bank-app scheme are handled. All other navigation proceeds
        /// untouched.
        /// </summary>
        private async void WebTestHtml_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("scbeasy://"))
            {
                // Set before the first await, so the WebView sees the cancellation when this async
                // void handler yields.
                e.Cancel = true;
                if (Device.RuntimePlatform == "Android")
                {
                    try
                    {
                        await Launcher.OpenAsync(e.Url);
                    }
                    catch
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณาดาวน์โหลดแอพพลิเคชั่นของธนาคารก่อนทำรายการ ขออภัยในความไม่สะดวก", "OK");
                    }
                    // The page is popped whether or not the bank app opened, which returns the
                    // user to the previous page.
                    await Navigation.PopAsync();
                    e.Cancel = true;
                }
                else
                {
                    // On iOS this returns false unless the scheme is declared among the app's
                    // queried URL schemes.
                    bool supportsUri = await Launcher.CanOpenAsync(e.Url);
                    if (supportsUri)
                    {
                        try
                        {
                            await Launcher.OpenAsync(e.Url);
                        }
                        catch (Exception)
                        {
                            await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบแอพพลิเคชั่นธนาคารของท่าน ขออภัยในความไม่สะดวก", "OK");
                        }


                    }
                    else
                    {

                        await DisplayAlert("แจ้งเตือน", "กรุณาดาวน์โหลดแอพพลิเคชั่นของธนาคารก่อนทำรายการ ขออภัยในความไม่สะดวก", "OK");
                    }
                    await Navigation.PopAsync();
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// Success patterns are tested first, so a URL matching both lists counts as success. For
        /// example, "SCB/SuccessScb?response=error" matches none of the success patterns and falls
        /// into the failure branch.
        /// </summary>
        public async void OnNavigated(object sender, WebNavigationEventArgs e)
        {
            if ((e.Url.IndexOf("/iBanking/Success") != -1) || 
                (e.Url.IndexOf("/SCB/SuccessScb?response=success") != -1) || 
                (e.Url.IndexOf("Main/Success") != -1))
            {
                if (_bankPaymentData != null)
                {
                    // getEpayment swallows its own errors, so PaySuccess is pushed even if the API
                    // call failed. The amount shown comes from the model, not from aMount_Str.
                    await getEpayment(data_GetPayment);
                    await Navigation.PushAsync(new PaySuccess(_bankPaymentData.amount,true), false);
                }
            }
            else if ((e.Url.IndexOf("/Error") != -1) || (e.Url.IndexOf("/UnSuccess") != -1) || (e.Url.IndexOf("/Cancel") != -1) 
                || (e.Url.IndexOf("SCB/SuccessScb?response=error") != -1) || (e.Url.IndexOf("SCB/SuccessScb?response=cancel") != -1))
            {
                if (_bankPaymentData != null)
                {
                    await Navigation.PushAsync(new PaySuccess(_bankPaymentData.amount, false), false);
                }
                
            }
        }

        private void RefreshAsync()
        {
        }
        /// <summary>
        /// Runs each time the page appears. It shows the no-internet popup when offline, and
        /// otherwise runs the login check before RefreshAsync.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!publicClassApi.CheckConnect())
            {
                await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, new PopUpInternetPage());
            }
            else
            {
                var function = new FunctionLogin();
                if (function.ShowNavigationLogin(Navigation))
                    RefreshAsync();
            }

        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

        }



        /// <summary>
        /// Request body for getEpayment, filled in the constructor from the user ID, the encrypted
        /// order reference and the payment token.
        /// </summary>
        public class GetPaymentRefData
        {
            public string orderRef { get; set; }
            public string nameID { get; set; }
            public string token { get; set; }

        }

    }
}
