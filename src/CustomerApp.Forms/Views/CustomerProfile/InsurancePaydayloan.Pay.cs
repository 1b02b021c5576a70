/*
 * Handles the payment actions of the insurance policy page, which is shared as a partial class. It
 * turns the two entered amounts and the total label into payment rows and can fetch reference
 * numbers. It then registers the order with the service and sends the user to a QR page, a bank
 * app or a bank page, depending on the chosen pay option. The shared FlagClick field acts as a tap
 * guard: each handler clears it on entry and sets it again when done, so a second tap during the
 * awaits is ignored. Amounts are sent encrypted through SetPayValue, while the next page receives
 * them in plain form.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views.CustomerProfile.Payment;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsurancePaydayloan : ContentPage
    {
        /// <summary>
        /// Runs only when FlagClick is true. The loading popup is hidden in the finally block on
        /// every exit, including thrown errors; those errors are shown as an alert and also restore
        /// FlagClick.
        /// </summary>
        private async void SelectBankPay_Clicked(Model.PaymentOptionModel data, List<V_PAYMENT_PARAM> lstVpay)
        {
            try
            {
                if (FlagClick == true)
                {
                    FlagClick = false;
                    await PopupExtension.ShowLoading();

                    // Read before the rows are filled, so every row gets the same total. For
                    // example, a label of "1500.50" gives "1500.5".
                    string SumValue = GetSumAll();
                    data.Pay1 = ConvertToOnlyNumber(Entry1.Text);
                    data.Pay2 = ConvertToOnlyNumber(Entry2.Text);

                    var Py = new V_payment();
                    Py.PAY_OPTION = bankData?.PAY_OPTION;
                    // This is the caller's list itself, not a copy, so the amounts written below
                    // also change the items in lstVpay. The later SelectPayment branch passes that
                    // same list on.
                    Py.V_ONLINE_PAYMENT_Collection = lstVpay;


                    // Rows with AMOUNT_TYPE "LNP" take the first entry and rows with "LNA" take
                    // the second. Both take the total. Rows with any other type keep the values
                    // they already had.
                    foreach (var item in Py.V_ONLINE_PAYMENT_Collection)
                    {
                        if (item.AMOUNT_TYPE == "LNP")
                        {
                            item.AMOUNT = data.Pay1;
                            item.SUM_AMOUNT = SumValue;
                        }
                        else if (item.AMOUNT_TYPE == "LNA")
                        {
                            item.AMOUNT = data.Pay2;
                            item.SUM_AMOUNT = SumValue;
                        }
                    }

                    Py.nameId = UserId.MyProperty;


                    // Payment starts only when the button text equals this fixed caption. Any
                    // other text falls to the else branch, which opens the payment-method
                    // selection page instead.
                    if (SelectBankPay.Text == "ชำระเงิน")
                    {
                        // Compares the raw label text, so an amount of "0.00" passes this check
                        // even though GetSumAll would turn it into "0".
                        if (Lb13.Text == "0")
                        {
                            await DisplayAlert("แจ้งเตือน", "กรุณาระบุจำนวนเงินที่ต้องการจ่าย", "OK");
                        }
                        else
                        {
                            if (bankData != null)
                            {
                                var Ref1 = "";
                                var Ref2 = "";
                                var Order_Ref = "";
                                var Token = "";
                                var Qrcode = "";

                                // The non-short-circuit | still gives the same result as || here,
                                // because each operand is a plain string comparison. Only these
                                // three codes request REF1/REF2; for every other option both stay
                                // empty.
                                if (bankData.PAY_OPTION == "ID" | bankData.PAY_OPTION == "SN" | bankData.PAY_OPTION == "BA")
                                {
                                    var paramPolicyId = new
                                    {
                                        PolicyId = publicClassApi.EncryptQueryString(_id+""),
                                        aDate = UserId.MyProperty
                                    };

                                    // The policy id is encrypted before sending. If the status
                                    // field is anything but the string "True", the call throws
                                    // with the server's textError, which ends up in the outer
                                    // catch alert.
                                    var jsonRef = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetReference/", paramPolicyId);
                                    JObject jsonsRef = JObject.Parse(jsonRef);
                                    if (jsonsRef != null)
                                    {
                                        if (jsonsRef["status"].ToString() == "True")
                                        {
                                            var resource = JToken.Parse(jsonsRef["output"].ToString());
                                            if (resource != null)
                                            {
                                                Ref1 = resource["REF1"].ToString();
                                                Ref2 = resource["REF2"].ToString();
                                            }
                                        }
                                        else
                                        {
                                            throw new Exception(jsonsRef["textError"]?.ToString());
                                        }
                                    }
                                }

                                // Only these four codes send a platform. Any platform that is not
                                // Android is reported as "IOS". SetPayValue skips encryption when
                                // MOBILE_PLATFORM is empty.
                                if(bankData.PAY_OPTION == "BB" | bankData.PAY_OPTION == "KN" | bankData.PAY_OPTION == "BM" | bankData.PAY_OPTION == "PT")
                                {
                                    if(Device.RuntimePlatform == "Android")
                                    {
                                        Py.MOBILE_PLATFORM = "ANDROID";
                                    }
                                    else
                                    {
                                        Py.MOBILE_PLATFORM = "IOS";
                                    }
                                }

                                V_payment payList = new V_payment();
                                // SetPayValue encrypts the object it receives and returns it. It
                                // replaces the payment rows with encrypted copies, so the plain
                                // rows in lstVpay are not overwritten.
                                payList = await SetPayValue(Py.ObjCoppy());


                                string DeeplinkAndroid = string.Empty;
                                string DeeplinkIOS = string.Empty;

                                // Registers the order before payment. ORDER_REF must be present in
                                // the output. The token, the QR code and both fallback links are
                                // optional and stay empty when the field is missing.
                                var jsonORDER_REF = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/AddRefBefore/", payList);
                                JObject jsonsORDER_REF = JObject.Parse(jsonORDER_REF);
                                if (jsonsORDER_REF != null)
                                {
                                    if (jsonsORDER_REF["status"].ToString() == "True")
                                    {
                                        var resourceORDER_REF = JToken.Parse(jsonsORDER_REF["output"].ToString());
                                        if (resourceORDER_REF != null)
                                        {
                                            Order_Ref = resourceORDER_REF["ORDER_REF"].ToString();

                                            if (resourceORDER_REF["token"] != null)
                                            {
                                                Token = resourceORDER_REF["token"].ToString();
                                            }

                                            if (resourceORDER_REF["qrcode"] != null)
                                            {
                                                Qrcode = resourceORDER_REF["qrcode"].ToString();
                                            }

                                            if (resourceORDER_REF["DeeplinkAndroid"] != null)
                                            {
                                                DeeplinkAndroid = resourceORDER_REF["DeeplinkAndroid"].ToString();
                                            }

                                            if (resourceORDER_REF["DeeplinkIOS"] != null)
                                            {
                                                DeeplinkIOS = resourceORDER_REF["DeeplinkIOS"].ToString();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception(jsonsORDER_REF["textError"]?.ToString());
                                    }
                                }

                                // Built from the plain, unencrypted values. It is what the QR page
                                // and the bank page receive.
                                var bankPaymentData = new BankPaymentModel()
                                {
                                    PolicyId = _id + "",
                                    PAY_OPTION = bankData.PAY_OPTION,
                                    amount = SumValue,
                                    orderRef = Order_Ref,
                                    refNo1 = Ref1,
                                    refNo2 = Ref2,
                                    token = Token,
                                    qrcode = Qrcode
                                };

                                // Routing: "TQ" opens the QR payment page; the four app codes open
                                // a bank app through the token; every other code opens the bank
                                // page.
                                if (bankData.PAY_OPTION == "TQ")
                                {
                                    await Navigation.PushAsync(new TQPayment(bankPaymentData), false);
                                }
                                else if (bankData.PAY_OPTION == "BB" | 
                                         bankData.PAY_OPTION == "KN" | 
                                         bankData.PAY_OPTION == "BM" | 
                                         bankData.PAY_OPTION == "PT")
                                {
                                    // An empty token means the service gave no app link. This
                                    // throws the textError from the order response, which is shown
                                    // by the outer catch.
                                    if (!string.IsNullOrEmpty(Token))
                                    {
                                        if (Device.RuntimePlatform == "Android")
                                        {
                                            try
                                            {
                                                // If the link cannot be opened, the fallback link
                                                // (when present) is opened and the user is told to
                                                // install the bank app.
                                                await Launcher.OpenAsync(Token);
                                            }
                                            catch (Exception ex)
                                            {
                                                if (!string.IsNullOrEmpty(DeeplinkAndroid))
                                                {
                                                    Device.OpenUri(new Uri(DeeplinkAndroid));
                                                }

                                                await DisplayAlert("แจ้งเตือน", "กรุณาดาวน์โหลดแอพพลิเคชั่นของธนาคารก่อนทำรายการ ขออภัยในความไม่สะดวก", "OK");
                                            }
                                        }
                                        else
                                        {
                                            string[] checkDeepLink = Token.Split(':');
                                            string DeepLink = checkDeepLink[0] + "://";

                                            bool supportsUri = await Launcher.CanOpenAsync(DeepLink);
                                            if (supportsUri == true)
                                            {
                                                try
                                                {
                                                    await Launcher.OpenAsync(Token);
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!string.IsNullOrEmpty(DeeplinkIOS))
                                                    {
                                                        Device.OpenUri(new Uri(DeeplinkIOS));
                                                    }

                                                    // This message differs from the not-installed alert
                                                    // below: here the scheme is supported but opening
                                                    // the token failed.
                                                    await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบแอพพลิเคชั่นธนาคารของท่าน ขออภัยในความไม่สะดวก", "OK");
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(DeeplinkIOS))
                                                {
                                                    Device.OpenUri(new Uri(DeeplinkIOS));
                                                }

                                                await DisplayAlert("แจ้งเตือน", "กรุณาดาวน์โหลดแอพพลิเคชั่นของธนาคารก่อนทำรายการ ขออภัยในความไม่สะดวก", "OK");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception(jsonsORDER_REF["textError"].ToString());
                                    }
                                }
                                else
                                {
                                    await Navigation.PushAsync(new BankPay(bankPaymentData), false);
                                }

                                // Restored here because this method has no later step that depends
                                // on the flag. The reset at the end of the block covers all paths
                                // anyway.
                                FlagClick = true;
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบ Service stamp ข้อมูลก่อนส่งไปธนาคาร", "OK");
                                FlagClick = true;
                            }
                        }
                    }
                    else
                    {
                        // Unlike the payment branch, the raw entry text is passed on without
                        // ConvertToOnlyNumber, so non-numeric input reaches the next page
                        // unchanged.
                        data.Pay1 = Entry1.Text;
                        data.Pay2 = Entry2.Text;
                        await Navigation.PushAsync(new SelectPayment(data, lstVpay, _id, 2, _Planname, null), false);
                        FlagClick = true;
                    }

                    // Sent after every path that does not throw, whichever branch ran; an
                    // exception skips it.
                    eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("select-payment_method", null, _Planname ?? ""));

                   
                    // Also covers the zero-amount alert path, which does not reset the flag
                    // itself.
                    FlagClick = true;
                }
            }
            catch (Exception ex)
            {
                FlagClick = true;
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally {
                await PopupExtension.HideLoading();
            }

        }

        /// <summary>
        /// Changes the object passed in rather than building a new one, so the caller should pass a
        /// copy. Each row is copied before its five fields are encrypted; the list is then swapped
        /// for the encrypted copies.
        /// </summary>
        private async Task<V_payment> SetPayValue(V_payment v_payment) {

            V_payment tPy = v_payment;

            tPy.PAY_OPTION = publicClassApi.EncryptQueryString(tPy.PAY_OPTION);

            // A null or empty platform is left as is rather than encrypted.
            if (!string.IsNullOrEmpty(tPy.MOBILE_PLATFORM)) {
                tPy.MOBILE_PLATFORM = publicClassApi.EncryptQueryString(tPy.MOBILE_PLATFORM);
            }

            List<V_PAYMENT_PARAM> newLst = new List<V_PAYMENT_PARAM>();
            
            foreach (var items in tPy.V_ONLINE_PAYMENT_Collection)
            {
                newLst.Add(items.ObjCoppy());
            }

            foreach (var items in newLst) {
                items.AMOUNT = publicClassApi.EncryptQueryString(items.AMOUNT);
                items.AMOUNT_TYPE = publicClassApi.EncryptQueryString(items.AMOUNT_TYPE);
                items.SUM_AMOUNT = publicClassApi.EncryptQueryString(items.SUM_AMOUNT);
                items.COPS_ID = publicClassApi.EncryptQueryString(items.COPS_ID);
                items.POLICY_ID = publicClassApi.EncryptQueryString(items.POLICY_ID);
            }

            tPy.V_ONLINE_PAYMENT_Collection = newLst;


            return tPy;
        }

        /// <summary>
        /// Normalises an amount through double.Parse with the current culture. For example,
        /// "0012.50" returns "12.5". Empty, null or non-numeric text makes Parse throw, and the
        /// method then returns "0".
        /// </summary>
        private string ConvertToOnlyNumber(string val)
        {
            try
            {
                double eVal;
                eVal = double.Parse(val);
                return eVal + "";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Same parsing as ConvertToOnlyNumber but applied to the total label. Unparseable text
        /// gives "0", which the payment check treats as no amount.
        /// </summary>
        private string GetSumAll()
        {
            try
            {
                double eVal;
                eVal = double.Parse(Lb13.Text);
                return eVal + "";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Opens the detail page for the given id. FlagClick is set again only after the push
        /// finishes, so taps during navigation are ignored.
        /// </summary>
        private async void DetailSelect_Clicked(int id)
        {

            if (FlagClick == true)
            {
                FlagClick = false;

                await Navigation.PushAsync(new InsuranceDetail(id), false);

                eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_tab-รายละเอียดกรมธรรม์", null, _Planname ?? ""));
                FlagClick = true;
            }
        }

        /// <summary>
        /// Only records an analytics event under the same event label as the detail handler. It
        /// still uses the FlagClick guard, so it does nothing while another handler is running.
        /// </summary>
        private async void PaymentTabSelect_Clicked()
        {
            if (FlagClick == true)
            {
                FlagClick = false;

                eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_tab-รายละเอียดกรมธรรม์", null, _Planname ?? ""));
                FlagClick = true;
            }
        }
    }
}
