/*
 * Handles the main button on the policy payment page and picks a route from the button's caption.
 * The "ชำระเงิน" caption starts an online bank payment. The "จัดสรรการลงทุน" caption validates an
 * adhoc top-up and opens a fund allocation page. Any other caption validates an optional top-up
 * and opens the payment-method selection page. The static FlagClick gate blocks a second tap while
 * one is running, and each path past the gate sets it back to true, directly or in the catch
 * block. Server rejections and validation messages are thrown as exceptions, shown by the catch,
 * and the finally block hides the loading popup.
 */
using CustomerApp.Model;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CustomerApp.PublicClass;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Linq;
using CustomerApp.Views.CustomerProfile.Payment;
using Plugin.Settings;
using CustomerApp.Views.CustomerProfile.UnitLink;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsurancePayment : ContentPage
    {
        /// <summary>
        /// Static, so every InsurancePayment instance shares this one gate. True means a tap may
        /// run; the handler sets it false on entry and back to true on each exit past the gate.
        /// </summary>
        static bool FlagClick = true;

        /// <summary>
        /// data and lstVpay are passed on unchanged to whichever page is pushed next. On the bank
        /// payment route, lstVpay[0] supplies the amount and policy number.
        /// </summary>
        private async void SelectBankPay_Clicked(PaymentOptionModel data, System.Collections.Generic.List<V_PAYMENT_PARAM> lstVpay)
        {
            try
            {
                // A tap that arrives while an earlier one is still awaiting returns here without
                // touching the flag. The finally block still runs for it.
                if (!InsurancePayment.FlagClick)
                {
                    return;
                }
                InsurancePayment.FlagClick = false;
                // Any caption other than the pay text first checks paytype, which records an
                // arrangement already on the policy. The user must confirm before going on.
                if (SelectBankPay.Text != "ชำระเงิน")
                {
                    // Only "Debit", "Credit" and "Waive Preminum" (spelled exactly as compared)
                    // raise a confirmation. Any other paytype goes straight on to the analytics
                    // event.
                    if (paytype == "Debit")
                    {
                        if (!await DisplayAlert("แจ้งเตือน", "กรมธรรม์ฉบับนี้ได้แจ้งหักบัญชีเงินฝากไว้เรียบร้อยแล้ว หากต้องการชำระเบี้ยประกัน โปรดยืนยันการทำรายการชำระเงิน", "ยืนยัน", "ยกเลิก"))
                        {
                            // Declining leaves the page without animation. The flag is reset here
                            // because this return skips the end-of-try reset. HideLoading in
                            // finally still runs even though ShowLoading has not been called yet.
                            await this.Navigation.PopAsync(false);
                            InsurancePayment.FlagClick = true;
                            return;
                        }
                    }
                    else
                    {
                        if (paytype == "Credit")
                        {
                            if (!await DisplayAlert("แจ้งเตือน", "กรมธรรม์ฉบับนี้ได้แจ้งหักบัญชีบัตรเครดิตไว้เรียบร้อยแล้ว หากต้องการชำระเบี้ยประกัน โปรดยืนยันการทำรายการชำระเงิน", "ยืนยัน", "ยกเลิก"))
                            {
                                await this.Navigation.PopAsync(false);
                                InsurancePayment.FlagClick = true;
                                return;
                            }
                        }
                        else
                        {
                            if (paytype == "Waive Preminum")
                            {
                                if (!await DisplayAlert("แจ้งเตือน", "กรมธรรม์ฉบับนี้ได้รับยกเว้นการชำระค่าเบี้ยประกัน ตามเงื่อนไขกรมธรรม์", "ยืนยัน", "ยกเลิก"))
                                {
                                    await this.Navigation.PopAsync(false);
                                    InsurancePayment.FlagClick = true;
                                    return;
                                }
                            }

                        }
                    }
                    // Sent only on the non-pay-caption path, after any confirmation is accepted. A
                    // null LbTitle.Text is replaced with an empty string.
                    eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("select-payment_method", null, LbTitle.Text??""));
                }

                // Shown for all remaining routes. It is paired with HideLoading in the finally
                // block, so thrown errors do not leave it on screen.
                await PopupExtension.ShowLoading();
                if (this.SelectBankPay.Text == "ชำระเงิน")
                {
                    // With no bank chosen yet, this block is skipped and SelectPayment is pushed
                    // below so the user can pick a method.
                    if (bankData != null)
                    {
                        // These start empty and stay empty when the server omits the matching keys
                        // or the option needs no reference. They reach BankPaymentModel as they
                        // are.
                        string ref1 = "";
                        string ref2 = "";
                        string orderRef = "";
                        string token = "";
                        string qrCode = "";

                        // Only these three pay options ask the server for REF1/REF2. Every other
                        // option leaves ref1 and ref2 empty.
                        if (bankData.PAY_OPTION == "ID" || bankData.PAY_OPTION == "SN" || bankData.PAY_OPTION == "BA")
                        {
                            // Get Ref
                            var fValue =
                                new Tuple<string, string>(publicClassApi.EncryptQueryString(this._id.ToString()),
                                    UserId.MyProperty);

                            // Sends the encrypted policy id with the user id. The response arrives
                            // as an object and is treated as a JSON string.
                            var rData = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetReference/", fValue);
                            var rRef = rData as string;
                            rData = null;
                            var objRef = JObject.Parse(rRef);
                            if (objRef != null)
                            {
                                // Newtonsoft renders a JSON boolean true as "True", so this string
                                // comparison accepts both a boolean and the literal text. Any
                                // other status value throws.
                                if (objRef["status"].ToString() == "True")
                                {
                                    // output is parsed a second time. Its ToString gives JSON text
                                    // whether the server sent a nested object or a JSON-encoded
                                    // string, and both parse.
                                    var jsonData = JToken.Parse(objRef["output"].ToString());
                                    if (jsonData != null)
                                    {
                                        ref1 = jsonData["REF1"].ToString();
                                        ref2 = jsonData["REF2"].ToString();
                                    }
                                    jsonData = null;
                                }
                                else
                                {
                                    // The thrown message becomes the alert text in the catch
                                    // block, which also re-enables the button.
                                    throw new Exception("ไม่สามารถทำรายการได้ กรุณาลองใหม่อีกครั้ง");
                                }
                            }
                            fValue = null;
                            rRef = null;
                            objRef = null;
                        }

                        //Add Data to server
                        var payment = new CustomerApp.PublicClass.V_payment();
                        // Builds the request that registers the order. lstVpay is sent as the
                        // online payment collection, so every entry goes to the server.
                        payment.PAY_OPTION = bankData.PAY_OPTION;
                        payment.V_ONLINE_PAYMENT_Collection = lstVpay;
                        payment.nameId = UserId.MyProperty;
                        // UL_Premium_Flg is set only when the bank data carries one. Otherwise the
                        // V_payment default is left in place.
                        if (bankData.UL_Premium != null)
                        {
                            payment.UL_Premium_Flg = bankData.UL_Premium;
                        }
                        // chek platform
                        if (bankData.PAY_OPTION == "BB" || bankData.PAY_OPTION == "KN" || bankData.PAY_OPTION == "BM" || bankData.PAY_OPTION == "PT")
                        {
                            // The platform is reported only for BB, KN, BM and PT, the same set
                            // that later opens a bank app through a deep link. Any platform other
                            // than Android is reported as "IOS".
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                payment.MOBILE_PLATFORM = "ANDROID";
                            }
                            else
                            {
                                payment.MOBILE_PLATFORM = "IOS";
                            }
                        }
                        var _vpay = new CustomerApp.PublicClass.V_payment();
                        // The object sent to AddRefBefore is the one returned by SetPayValue,
                        // given the result of payment.ObjCoppy().
                        _vpay = await this.SetPayValue(payment.ObjCoppy());
                        string deeplinkIos = string.Empty;
                        string deeplinkAndroid = string.Empty;
                        // Registers the order before the payment screen opens. The reply must
                        // carry ORDER_REF. It may also carry token, qrcode and the two platform
                        // deep links, and any missing key leaves its variable empty.
                        var dataAddRef = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/AddRefBefore/", _vpay);
                        var dataRespAddRef = dataAddRef as string;
                        var objData = JObject.Parse(dataRespAddRef);
                        if (objData != null)
                        {
                            // Same "True" string check as the reference call. A rejection throws
                            // the same retry message, shown in the catch.
                            if (objData["status"].ToString() == "True")
                            {
                                var jsonData = JToken.Parse(objData["output"].ToString());
                                if (jsonData != null)
                                {
                                    orderRef = jsonData["ORDER_REF"].ToString();
                                    if (jsonData["token"] != null)
                                    {
                                        token = jsonData["token"].ToString();
                                    }
                                    if (jsonData["qrcode"] != null)
                                    {
                                        qrCode = jsonData["qrcode"].ToString();
                                    }
                                    if (jsonData["DeeplinkAndroid"] != null)
                                    {
                                        deeplinkAndroid = jsonData["DeeplinkAndroid"].ToString();
                                    }
                                    if (jsonData["DeeplinkIOS"] != null)
                                    {
                                        deeplinkIos = jsonData["DeeplinkIOS"].ToString();
                                    }

                                }
                                jsonData = null;
                            }
                            else
                            {
                                throw new Exception("ไม่สามารถทำรายการได้ กรุณาลองใหม่อีกครั้ง");
                            }
                        }

                        // Only the first lstVpay entry supplies amount and Policy. If lstVpay is
                        // empty this throws, and the catch shows the exception message.
                        var bankPayment = new BankPaymentModel()
                        {
                            PolicyId = _id.ToString(),
                            PAY_OPTION = bankData.PAY_OPTION,
                            amount = lstVpay[0].SUM_AMOUNT,
                            orderRef = orderRef,
                            refNo1 = ref1,
                            refNo2 = ref2,
                            Policy = lstVpay[0].POLICY,
                            token = token,
                            qrcode = qrCode
                        };

                        // TQ opens TQPayment, which receives the qrcode from the order reply. BB,
                        // KN, BM and PT launch a bank app. Any other option opens BankPay with the
                        // same model.
                        if (bankData.PAY_OPTION == "TQ")
                        {
                            await this.Navigation.PushAsync(new TQPayment(bankPayment), false);
                        }
                        else if (bankData.PAY_OPTION == "BB" || bankData.PAY_OPTION == "KN" || bankData.PAY_OPTION == "BM" || bankData.PAY_OPTION == "PT")
                        {
                            // For deep-link options the token field holds the URL to open. An
                            // empty token throws, and the catch shows the message.
                            if (!string.IsNullOrEmpty(token))
                            {
                                // On Android the token is opened directly. If that throws, the
                                // server's Android link is opened when present, and an alert asks
                                // the user to install the bank app.
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    try
                                    {
                                        //URL deepLink from bank server
                                        await Launcher.OpenAsync(token);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (!string.IsNullOrEmpty(deeplinkAndroid))
                                        {
                                            Device.OpenUri(new System.Uri(deeplinkAndroid));
                                        }
                                        await DisplayAlert("แจ้งเตือน", "กรุณาดาวน์โหลดแอพพลิเคชั่นของธนาคารก่อนทำรายการ ขออภัยในความไม่สะดวก", "OK");
                                    }
                                }
                                else
                                {
                                    string[] splitDeepLink1 = token.Split(':');
                                    string deepLink1 = splitDeepLink1[0] + "://";
                                    bool isOpenApp = await Launcher.CanOpenAsync(deepLink1);
                                    if (isOpenApp)
                                    {
                                        try
                                        {
                                            //URL deepLink from bank server
                                            await Launcher.OpenAsync(token);
                                        }
                                        catch (Exception ex)
                                        {
                                            // The app was detected but opening failed. The
                                            // server's iOS link is opened when present, and an
                                            // alert asks the user to check the bank app.
                                            if (!string.IsNullOrEmpty(deeplinkIos))
                                            {
                                                Device.OpenUri(new System.Uri(deeplinkIos));
                                            }
                                            await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบแอพพลิเคชั่นธนาคารของท่าน ขออภัยในความไม่สะดวก", "OK");
                                        }
                                    }
                                    else
                                    {
                                        // No app handles the scheme. The iOS link is opened when
                                        // present, and the user is told to install the bank app
                                        // first.
                                        if (!string.IsNullOrEmpty(deeplinkIos))
                                        {
                                            Device.OpenUri(new System.Uri(deeplinkIos));
                                        }
                                        await DisplayAlert("แจ้งเตือน", "กรุณาดาวน์โหลดแอพพลิเคชั่นของธนาคารก่อนทำรายการ ขออภัยในความไม่สะดวก", "OK");
                                    }
                                    splitDeepLink1 = null;
                                    deepLink1 = null;
                                }
                            }
                            else
                            {
                                throw new Exception("ไม่พบ DeepLink ของธนาคาร กรุณาลองใหม่อีกครั้ง");
                            }
                        }
                        else
                        {
                            await this.Navigation.PushAsync(new BankPay(bankPayment), false);
                        }
                        // Every bank route ends here. The flag is reset, and the return skips the
                        // SelectPayment push meant for the no-bank case.
                        InsurancePayment.FlagClick = true;
                        return;
                    }
                    // Reached only when bankData is null. The 1 and the title are passed on to
                    // SelectPayment as they are.
                    await this.Navigation.PushAsync(new SelectPayment(data, lstVpay, _id, 1, LbTitle.Text), false);
                    InsurancePayment.FlagClick = true;
                }
                else
                {
                    // Fund-allocation route. It validates the top-up amount on the server and
                    // opens the matching FundAllocation page.
                    if (SelectBankPay.Text == "จัดสรรการลงทุน")
                    {
                        // Check CheckRole2 10PH
                        if (Check10PH_FLG && AMOUNT_TYPE != "ADH")
                        {
                            // When Check10PH_FLG is set and AMOUNT_TYPE is not "ADH", the
                            // CheckRole2 consent item must be ticked. Otherwise an exception
                            // carries the consent message to the alert.
                            var roleItem = CheckRole2.ItemValue as ItemFavorite;
                            if (!roleItem.FLAG)
                            {
                                throw new Exception("กรุณายินยอมรับทราบเงื่อนไขการขอกลับมาชำระเบี้ยประกันภัยหลังจากการหยุดพักชำระเบี้ยประกันภัย");
                            }
                            roleItem = null;
                        }

                        // The entry text is reduced by ConvertToOnlyNumber. The checks below
                        // compare the result with the exact string "0" to mean no top-up.
                        var priceNumber = ConvertToOnlyNumber(this.Entry1.Text);
                        // ADH needs a non-zero amount. It is stored in PAY_ATU and validated with
                        // an encrypted "N" as the fourth tuple item.
                        if (this.AMOUNT_TYPE == "ADH")
                        {
                            if (priceNumber != "0")
                            {
                                this.UlFlg.PAY_ATU = priceNumber;

                                var fValue2 = new Tuple<string, string, string, string>(publicClassApi.EncryptQueryString(this._id.ToString()),
                                    UserId.MyProperty, publicClassApi.EncryptQueryString(priceNumber.ToString()), publicClassApi.EncryptQueryString("N"));

                                // ValidateAdhocPremium replies are read the same way throughout.
                                // When status is false, textError is thrown. When status is true,
                                // a non-empty Msg is thrown, and otherwise AdhocFlg decides
                                // whether to proceed.
                                var rData2 = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ValidateAdhocPremium", fValue2);
                                var rRef2 = rData2 as string;
                                rData2 = null;
                                var dataResult = JsonConvert.DeserializeObject<ValidateAdhocPremium>(rRef2.ToString());
                                if (dataResult.status)
                                {
                                    if (!string.IsNullOrEmpty(dataResult.output.Msg))
                                    {
                                        throw new Exception(dataResult.output.Msg);
                                    }
                                    else
                                    {
                                        // On approval, RP and RTU are cleared so only the ATU
                                        // allocation applies. AFR_FLG is set to "Y" and the page
                                        // GUID token is attached before FundAllocationATU is
                                        // pushed.
                                        if (dataResult.output.AdhocFlg == "Y")
                                        {
                                            this.UlFlg.RP_FLG = false;
                                            this.UlFlg.RTU_FLG = false;
                                            this.UlFlg.AFR_FLG = "Y";
                                            this.UlFlg.GUID = this.GuidToken;
                                            await this.Navigation.PushAsync(new FundAllocationATU(data, lstVpay, this._id, this.UlFlg), false);
                                            InsurancePayment.FlagClick = true;
                                            return;
                                        }
                                        else
                                        {
                                            throw new Exception("ไม่สามารถทำรายการได้ กรุณาลองใหม่อีกครั้ง");
                                        }
                                    }
                                }
                                else
                                {
                                    throw new Exception(dataResult.textError);
                                }

                            }
                            else
                            {
                                // An ADH amount of zero stops here with a prompt. The flag is
                                // reset so the user can enter an amount and tap again.
                                await DisplayAlert("แจ้งเตือน", "กรุณาระบุเบื้ย Adhoc Top-Up ที่ต้องการชำระ", "OK");
                                InsurancePayment.FlagClick = true;
                                return;
                            }
                        }
                        // ATU_FLG stays null for a non-zero amount, so the request's fourth item
                        // is null then. A zero amount sends an encrypted "N" and marks
                        // UlFlg.ATU_FLG false.
                        string ATU_FLG = null;
                        if (priceNumber == "0")
                        {
                            this.UlFlg.ATU_FLG = false;
                            ATU_FLG = publicClassApi.EncryptQueryString("N");
                        }
                        else
                        {
                            this.UlFlg.ATU_FLG = true;
                            this.UlFlg.PAY_ATU = priceNumber;
                        }
                        var fValue = new Tuple<string, string, string, string>(publicClassApi.EncryptQueryString(this._id.ToString()),
                            UserId.MyProperty, publicClassApi.EncryptQueryString(priceNumber.ToString()), ATU_FLG);
                        var rData = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ValidateAdhocPremium", fValue);
                        var rRef = rData as string;
                        rData = null;
                        var dataResultValid = JsonConvert.DeserializeObject<ValidateAdhocPremium>(rRef.ToString());
                        if (dataResultValid.status)
                        {
                            if (!string.IsNullOrEmpty(dataResultValid.output.Msg))
                            {
                                throw new Exception(dataResultValid.output.Msg);
                            }
                            else
                            {
                                // If AdhocFlg is anything but "Y", no page opens. Control falls
                                // through to the reset at the end of the try.
                                if (dataResultValid.output.AdhocFlg == "Y")
                                {
                                    // RP_FLG wins over RTU_FLG when both are set. If neither is
                                    // set, the retry message is thrown.
                                    if (this.UlFlg.RP_FLG)
                                    {
                                        this.UlFlg.AFR_FLG = "Y";
                                        this.UlFlg.GUID = this.GuidToken;
                                        await this.Navigation.PushAsync(new FundAllocationRP(data, lstVpay, this._id, this.UlFlg), false);
                                        InsurancePayment.FlagClick = true;
                                        return;
                                    }
                                    else if (this.UlFlg.RTU_FLG)
                                    {
                                        this.UlFlg.AFR_FLG = "Y";
                                        this.UlFlg.GUID = this.GuidToken;
                                        await this.Navigation.PushAsync(new FundAllocationRTU(data, lstVpay, this._id, this.UlFlg), false);
                                        InsurancePayment.FlagClick = true;
                                        return;
                                    }
                                    else
                                    {
                                        throw new Exception("ไม่สามารถทำรายการได้ กรุณาลองใหม่อีกครั้ง");
                                    }
                                }
                            }
                        }
                        else
                        {
                            throw new Exception(dataResultValid.textError);
                        }
                    }
                    else
                    {
                        // Check CheckRole2 10PH
                        if (Check10PH_FLG && AMOUNT_TYPE != "ADH")
                        {
                            // Same consent check as the fund-allocation route, using the same
                            // condition and message.
                            var roleItem = CheckRole2.ItemValue as ItemFavorite;
                            if (!roleItem.FLAG)
                            {
                                throw new Exception("กรุณายินยอมรับทราบเงื่อนไขการขอกลับมาชำระเบี้ยประกันภัยหลังจากการหยุดพักชำระเบี้ยประกันภัย");
                            }
                            roleItem = null;
                        }

                        if (this.AMOUNT_TYPE == "ADH")
                        {
                            // LbSumAll is parsed with only thousands separators allowed under
                            // en-AU, so "1,500" gives 1500. Text the style rejects, such as a
                            // decimal point, throws FormatException, and the catch shows its
                            // message.
                            double adjPrice = double.Parse(LbSumAll.Text, System.Globalization.NumberStyles.AllowThousands,
                                                                     new System.Globalization.CultureInfo("en-au"));

                            // A total of zero or less stops with a prompt to enter an amount. The
                            // flag is reset before returning.
                            if (adjPrice <= 0)
                            {
                                await DisplayAlert("แจ้งเตือน", "กรุณาระบุยอดที่ต้องการชำระ ก่อนทำรายการ", "OK");
                                InsurancePayment.FlagClick = true;
                                return;
                            }
                            var priceNumber = ConvertToOnlyNumber(this.Entry1.Text);
                            if (priceNumber != "0")
                            {
                                this.UlFlg.PAY_ATU = priceNumber;

                                // Unlike the fund-allocation route, this request sends only three
                                // items: the policy id, the user id and the amount.
                                var fValue2 = new Tuple<string, string, string>(publicClassApi.EncryptQueryString(this._id.ToString()),
                                    UserId.MyProperty, publicClassApi.EncryptQueryString(priceNumber.ToString()));

                                var rData2 = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ValidateAdhocPremium", fValue2);
                                var rRef2 = rData2 as string;
                                rData2 = null;
                                var dataResult = JsonConvert.DeserializeObject<ValidateAdhocPremium>(rRef2.ToString());
                                if (dataResult.status)
                                {
                                    if (!string.IsNullOrEmpty(dataResult.output.Msg))
                                    {
                                        throw new Exception(dataResult.output.Msg);
                                    }
                                    else
                                    {
                                        if (dataResult.output.AdhocFlg == "Y")
                                        {
                                            // Whether or not ATU_Fund has entries, AFR_FLG is set
                                            // to "N" and PLANNAME takes the page title.
                                            // SelectPayment then opens with UlFlg attached.
                                            if (UlFlg.ATU_Fund != null && UlFlg.ATU_Fund.Any())
                                            {
                                                this.UlFlg.AFR_FLG = "N";
                                                this.UlFlg.PLANNAME = this.LbTitle.Text;
                                                await this.Navigation.PushAsync(new SelectPayment(data, lstVpay, this._id, 1, this.LbTitle.Text, this.UlFlg), false);
                                            }
                                            else
                                            {
                                                this.UlFlg.AFR_FLG = "N";
                                                this.UlFlg.PLANNAME = this.LbTitle.Text;
                                                await this.Navigation.PushAsync(new SelectPayment(data, lstVpay, this._id, 1, this.LbTitle.Text, this.UlFlg), false);
                                            }
                                            InsurancePayment.FlagClick = true;
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    throw new Exception(dataResult.textError);
                                }
                            }
                            else
                            {
                                // A positive total with a zero top-up shows this prompt. It then
                                // falls through to the reset at the end of the try, with no page
                                // pushed.
                                await DisplayAlert("แจ้งเตือน", "กรุณาระบุยอดที่ต้องการชำระ ก่อนทำรายการ", "OK");
                            }
                            priceNumber = null;
                        }
                        else
                        {
                            // For non-ADH types, an empty or "0" result means no top-up, so no
                            // server validation is done.
                            var priceNumber = ConvertToOnlyNumber(this.Entry1.Text);
                            if (!string.IsNullOrEmpty(priceNumber) && priceNumber != "0")
                            {
                                // UlFlg is created on demand here so PAY_ATU can be stored before
                                // validation.
                                if (this.UlFlg == null)
                                {
                                    this.UlFlg = new UL_Premium_FLG();
                                }
                                this.UlFlg.PAY_ATU = priceNumber;
                                var fValue2 = new Tuple<string, string, string>(publicClassApi.EncryptQueryString(this._id.ToString()),
                                    UserId.MyProperty, publicClassApi.EncryptQueryString(priceNumber.ToString()));

                                var rData2 = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ValidateAdhocPremium", fValue2);
                                var rRef2 = rData2 as string;
                                rData2 = null;
                                var dataResult = JsonConvert.DeserializeObject<ValidateAdhocPremium>(rRef2.ToString());
                                if (dataResult.status)
                                {
                                    if (!string.IsNullOrEmpty(dataResult.output.Msg))
                                    {
                                        throw new Exception(dataResult.output.Msg);
                                    }
                                    else
                                    {
                                        if (dataResult.output.AdhocFlg == "Y")
                                        {
                                            this.UlFlg.AFR_FLG = "N";
                                            this.UlFlg.PLANNAME = this.LbTitle.Text;
                                            await this.Navigation.PushAsync(new SelectPayment(data, lstVpay, this._id, 1, this.LbTitle.Text, this.UlFlg), false);
                                            InsurancePayment.FlagClick = true;
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    throw new Exception(dataResult.textError);
                                }
                            }
                            else
                            {
                                // With no top-up, UlFlg is passed to SelectPayment only when
                                // RP_FLG or RTU_FLG is set. Otherwise the shorter SelectPayment
                                // constructor is used.
                                if (this.UlFlg.RP_FLG || this.UlFlg.RTU_FLG)
                                {
                                    this.UlFlg.PLANNAME = this.LbTitle.Text;
                                    await this.Navigation.PushAsync(new SelectPayment(data, lstVpay, this._id, 1, this.LbTitle.Text, this.UlFlg), false);
                                    InsurancePayment.FlagClick = true;
                                    return;
                                }
                                else
                                {
                                    await this.Navigation.PushAsync(new SelectPayment(data, lstVpay, this._id, 1, this.LbTitle.Text), false);
                                    InsurancePayment.FlagClick = true;
                                    return;
                                }
                            }
                        }
                    }
                }
                // Resets the flag for paths that fall through without returning, such as an
                // AdhocFlg other than "Y" or the zero-amount prompt.
                InsurancePayment.FlagClick = true;
            }
            catch (Exception ex)
            {
                // The flag is reset before the alert so the button works again. The message is
                // either the server's text or one of the retry and consent texts thrown above.
                InsurancePayment.FlagClick = true;
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs on every exit from the try, including the return for a blocked second tap
                // and returns made before ShowLoading was called.
                await PopupExtension.HideLoading();
            }
        }
    }
}
