/*
 * Fills a payment-confirmation page from a payment option and its list of payment parameters. Both
 * objects are saved as JSON in settings before the labels are filled. Rows for premium, discount,
 * loan amount, transaction value and the amount to be paid are shown only when their values are
 * present. The page then wires the bank-selection button and starts a polling timer.
 */
using Acr.UserDialogs;
using CustomerApp.Common;
using CustomerApp.Controls;
using CustomerApp.Extensions;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Plugin.Geolocator;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using static CustomerApp.PublicClass.ScbConnectModelAPI;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using CustomerApp.Models;
using System.Net.Sockets;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsurancePayment : ContentPage
    {
        /// <summary>
        /// Static fields, so one value is shared by every instance of this page for the life of the
        /// process.
        /// </summary>
        static bool FlagClick = true;
        public static double SumA = 0;

        /// <summary>
        /// Because this is async void, callers cannot await it, and an exception thrown after the
        /// first await is not returned to them. A null data leaves the page untouched.
        /// </summary>
        public async void LoadDataPayment(PaymentOptionModel data, List<V_PAYMENT_PARAM> lstVpay)
        {
            if (data != null)
            {
                FlagForBackPayment.flgBack = true;

                // Serialization runs off the UI thread. The resulting strings are stored only when
                // not empty, so a previously saved value is kept otherwise.
                var jsonPaymentOption = await Task.Run(() => Newtonsoft.Json.JsonConvert.SerializeObject(data));
                if (!string.IsNullOrEmpty(jsonPaymentOption))
                    Settings.GeneralSettings = jsonPaymentOption;

                var jsonPaymentType = await Task.Run(() => Newtonsoft.Json.JsonConvert.SerializeObject(lstVpay));
                if (!string.IsNullOrEmpty(jsonPaymentType))
                    Settings.GeneralSettingsTypePayment = jsonPaymentType;
                Title = TextResources.Language.TXT_TITLE_XACNHAN_THANHTOAN;
                LbTitle.Text = TextResources.Language.TXT_TITLE_XACNHAN_THANHTOAN;
                LbLine.Text = TextResources.Language.TXT_SUB_TITLE_LINE_PAY;
                LbPolicyID.Text = data.POLICY_ID == null ? string.Empty : data.POLICY_ID;
                LbPMO.Text = TextResources.Language.TXT_INSURANCE_PAY_INFOL_();
                LbDiscount.Text = TextResources.Language.TXT_INSURANCE_PAY_INFOL_2();
                // The amount label and its box share the HasValue test, so they appear and
                // disappear together.
                LbPMOMoney.IsVisible = data.PREMIUM.HasValue;
                if (data.PREMIUM.HasValue)
                    LbPMOMoney.Text = FormatMoney(data.PREMIUM.Value);

                BxPMO.IsVisible = data.PREMIUM.HasValue;

                LbDiscountMoney.IsVisible = data.DISCOUNT_AMT.HasValue;
                if (data.DISCOUNT_AMT.HasValue)
                    LbDiscountMoney.Text = FormatMoney(data.DISCOUNT_AMT.Value);

                BxDiscount.IsVisible = data.DISCOUNT_AMT.HasValue;
                // The detail header stays visible if at least one of premium or discount is
                // present.
                LabelDetail.IsVisible = data.PREMIUM.HasValue || data.DISCOUNT_AMT.HasValue;

                LbRP.Text = TextResources.Language.TXT_RP_VAY_();
                SL_RP.IsVisible = false;

                // The loan row starts hidden with the plain caption. It becomes visible, with the
                // formatted amount in brackets, only when an available amount exists.
                if (data.PLOAN_AVAILABLE_AMT.HasValue)
                {
                    LbRP.Text = TextResources.Language.TXT_RP_VAY_() + " (" + FormatMoney(data.PLOAN_AVAILABLE_AMT.Value) + ")";
                    SL_RP.IsVisible = true;
                }

                LbRTU.Text = TextResources.Language.TXT_INSURANCE_PAY_INFOL_3();
                SL_RTU.IsVisible = false;

                if (data.POLICY_TRANSACTION_VALUE.HasValue)
                {
                    LbRTU.Text = TextResources.Language.TXT_INSURANCE_PAY_INFOL_3() + " (" + FormatMoney(data.POLICY_TRANSACTION_VALUE.Value) + ")";
                    SL_RTU.IsVisible = true;
                }
                BtClick.Height = GridLength.Auto;
                LabelPayment.IsVisible = true;

                SL_ATU.IsVisible = false;
                // The amount row appears only when all three values exist and the required amount
                // differs from premium minus discount.
                if (data.REQUIRED_AMOUNT.HasValue && data.PREMIUM.HasValue && data.DISCOUNT_AMT.HasValue)//REQUIRED_AMOUNT!=PREMIUM-DISCOUNT_AMT
                {
                    if (data.REQUIRED_AMOUNT.Value != (data.PREMIUM.Value - data.DISCOUNT_AMT.Value))
                    {
                        // Both branches work out to the required amount. With premium 1000 and
                        // discount 100, a required amount of 800 gives 100 then 900−100=800, and
                        // 1000 gives −100 then 900+100=1000.
                        double amountATU = data.PREMIUM.Value - data.DISCOUNT_AMT.Value - data.REQUIRED_AMOUNT.Value;
                        if (amountATU < 0)
                            amountATU = data.PREMIUM.Value - data.DISCOUNT_AMT.Value + Math.Abs(amountATU);
                        else
                            amountATU = data.PREMIUM.Value - data.DISCOUNT_AMT.Value - amountATU;

                        // This assignment comes after the JSON was saved, so the stored settings
                        // string keeps the earlier COV_VALUE.
                        data.COV_VALUE = amountATU;
                        Lb5.Text = TextResources.Language.LB_PAY_AMT_TU + " (" + FormatMoney(amountATU) + ")";
                        SL_ATU.IsVisible = true;
                    }
                }
                Lbyrlt.GestureRecognizers.Clear();
                SelectBankPay.Clicked += SelectBankPay_Clicked;
                Lb11.Text = TextResources.Language.TXT_TITLE_XACNHAN_THANHTOAN;
                StkSelectPay.IsVisible = true;

                // Every 10 seconds the callback returns true, keeping the timer alive, while
                // GD_ATU is hidden and Entry1 is unfocused and empty. Otherwise it returns false,
                // which stops the timer.
                Device.StartTimer(new TimeSpan(0, 0, 10), () =>
                {
                    if (this.GD_ATU.IsVisible == false && (Entry1.Focused == false && Entry1.Text == string.Empty))
                        return true;
                    return false;
                });
            }
        }
    }
}
