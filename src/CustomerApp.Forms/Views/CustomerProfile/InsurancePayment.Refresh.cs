/*
 * Loads the payment breakdown for one policy and prepares what the bank-payment step needs, as
 * part of the InsurancePayment page. Refresh fetches the data, fills the page's labels and
 * visibility, and totals the amounts in SumA. It also builds the V_PAYMENT_PARAM list and binds
 * both the list and a PaymentOptionModel to the SelectBankPay button. SetPayValue later reads the
 * AMOUNT_TYPE field that Refresh leaves behind and encrypts every outgoing payment field.
 * Responsive adjusts layout per device idiom, and the click handlers use the shared FlagClick
 * field to ignore taps while one is already running.
 */
using Acr.UserDialogs;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using RestSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CustomerApp.Utilitys.Extensions.PopupExtension;
using static CustomerApp.Utilitys.Utility;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsurancePayment : ContentPage
    {
        /// <summary>
        /// Holds the delegate currently attached to SelectBankPay.Clicked, so the next Refresh can
        /// detach it before attaching a new one.
        /// </summary>
        EventHandler _selectBankPayHandler;

        /// <summary>
        /// Reads _PolicyId and bankData.PAY_OPTION from fields, not the policyID argument. Items
        /// are handled in the order the response lists them, and SumA depends on that order.
        /// Check10PH_FLG and AMOUNT_TYPE are not reset here, so values from an earlier call carry
        /// over.
        /// </summary>
        private async void Refresh(int policyID)
        {
            try
            {
                // ShowLoading runs before any await on the API, and the finally block hides it
                // again even when an exception is shown as an alert.
                await ShowLoading();

                // Starts from a fresh flag object so RP, RTU and ATU values from a previous
                // refresh are not kept.
                UlFlg = new UL_Premium_FLG();

                var resposne = await publicClassApi.GetDataPayment(_PolicyId, "P", bankData.PAY_OPTION);
                // Only the first payment record is used. Enumerable.First throws on an empty list,
                // and the catch below reports that as an alert.
                var dataPayment = resposne.Payments.First();

                string PolicyNo = dataPayment.POLICY;
                this.paytype = dataPayment.PAY_TYPE;

                var lst = new List<V_PAYMENT_PARAM>();

                V_PAYMENT_PARAM other = null;
                V_PAYMENT_PARAM discount = null;

                LbTitle.Text = dataPayment.TITLE.IsNotNull() ? dataPayment.TITLE : "-";
                LbPolicyID.Text = dataPayment.POLICY.IsNotNull() ? "กรมธรรม์เลขที่ " + dataPayment.POLICY : "-";

                // SumA is the running total. It starts at 0 here and is rewritten by the discount,
                // PMO, PPM/PMI and ADH steps below.
                SumA = 0;

                // When the response has no Discount block, PREMDISCOUNT, DISCOUNT and RATEDISCOUNT
                // keep whatever values they already held.
                if (resposne.Discount != null)
                {
                    this.PREMDISCOUNT = resposne.Discount.PREMDISCOUNT.HasValue
                        ? resposne.Discount.PREMDISCOUNT.Value
                        : 0;

                    this.DISCOUNT = resposne.Discount.DISCOUNT.HasValue
                        ? resposne.Discount.DISCOUNT.Value
                        : 0;

                    this.RATEDISCOUNT = resposne.Discount.RATEDISCOUNT.HasValue
                        ? resposne.Discount.RATEDISCOUNT.Value
                        : 0;

                    // SumA is 0 at this point, so it becomes DISCOUNT; for example, a DISCOUNT of
                    // 100 gives SumA = 100.
                    SumA = SumA + DISCOUNT;

                    LbDiscountMoney.Text = resposne.Discount.DISCOUNT.HasValue
                        ? resposne.Discount.DISCOUNT.ToString().StringToMoney() + " บาท"
                        : "-";

                    // A discount row is built only for a non-zero DISCOUNT. It is added to lst
                    // after the loop, so it always comes after the premium rows.
                    if (DISCOUNT != 0)
                        discount = new V_PAYMENT_PARAM()
                        {
                            POLICY = dataPayment.POLICY,
                            POLICY_ID = _id.ToString(),
                            AMOUNT = DISCOUNT.ToString(),
                            SUM_AMOUNT = SumA.ToString(),
                            COPS_ID = "0",
                            AMOUNT_TYPE = "DISCOUNT",
                        };
                }

                // Becomes true only when an ADH item is seen. It later decides whether the
                // RP/RTU/ATU rows and StkFundSW stay visible, and it feeds the UNL_PH_MONTH_FLG
                // check.
                bool unlFlg = false;
                foreach (var items in resposne.OnlinePayments)
                {
                    // The status check stops once Check10PH_FLG is set, and it is skipped after
                    // AMOUNT_TYPE has become "ADH".
                    if (!Check10PH_FLG && AMOUNT_TYPE != "ADH")
                    {
                        if (items.STATUS_CODE == "10" && items.SUBSTATUS_CODE == "PH")
                        {
                            Check10PH_FLG = true;

                            // StkPH is shown when bankData is null, or when bankData exists but
                            // has no PAY_OPTION.
                            if (!this.bankData.IsNull())
                            {
                                if (null == this.bankData.PAY_OPTION)
                                {
                                    StkPH.IsVisible = true;
                                }
                            }
                            else
                                StkPH.IsVisible = true;
                        }
                    }


                    // A PMI, PPM or PMO item overwrites AMOUNT_TYPE every time. The last such item
                    // in the list decides the value that SetPayValue and the later checks read.
                    if (items.AMOUNT_TYPE == "PMI" || items.AMOUNT_TYPE == "PPM" || items.AMOUNT_TYPE == "PMO")
                    {
                        this.AMOUNT_TYPE = items.AMOUNT_TYPE;

                        // Uses the same visibility rule for StkPH as above, so a PH status found
                        // in an earlier item also applies here.
                        if (Check10PH_FLG)
                        {
                            if (!this.bankData.IsNull())
                            {
                                if (null == this.bankData.PAY_OPTION)
                                {
                                    StkPH.IsVisible = true;
                                }
                            }
                            else
                                StkPH.IsVisible = true;
                        }

                        if (items.AMOUNT_TYPE == "PMO")
                        {
                            LbPMOMoney.Text = items.AMOUNT.HasValue
                                ? items.AMOUNT.ToString().StringToMoney() + " บาท"
                                : "-";

                            // PMO subtracts from the total. For example, a SumA of 100 and an
                            // AMOUNT of 30 give 70. A null AMOUNT turns into "" and double.Parse
                            // throws, which ends in the alert.
                            SumA = SumA - double.Parse(items.AMOUNT.ToString());

                            other = new V_PAYMENT_PARAM()
                            {
                                POLICY = PolicyNo,
                                POLICY_ID = _id.ToString(),
                                AMOUNT = items.AMOUNT.ToString(),
                                SUM_AMOUNT = SumA.ToString(),
                                COPS_ID = items.COPS_ID.ToString(),
                                AMOUNT_TYPE = items.AMOUNT_TYPE,
                            };
                        }

                        // PMI and PPM both fill the same premium label and year/term label, so a
                        // later item replaces an earlier one on screen.
                        if (items.AMOUNT_TYPE == "PPM" || items.AMOUNT_TYPE == "PMI")
                        {
                            LbPremium.Text = items.AMOUNT.HasValue
                                ? items.AMOUNT.ToString().StringToMoney() + " บาท"
                                : "-";

                            string YR = items.POL_YR.ToString();
                            string LT = items.POL_LT.ToString();

                            // Either part that renders as an empty string shows as "-". For
                            // example, POL_YR 3 with an empty POL_LT gives "3/-".
                            this.Lbyrlt.Text = (YR == "" ? "-" : YR) + "/" + (LT == "" ? "-" : LT);
                            if (null != bankData.PAY_OPTION)
                            {
                                // With a non-zero discount, SumA is replaced by PREMDISCOUNT
                                // rather than added to. Any earlier PMO subtraction is therefore
                                // dropped; for example, SumA 70 becomes PREMDISCOUNT 900.
                                if (DISCOUNT != 0)
                                {
                                    SumA = this.PREMDISCOUNT;
                                    lst.Add(new V_PAYMENT_PARAM()
                                    {
                                        POLICY = PolicyNo,
                                        POLICY_ID = _id.ToString(),
                                        AMOUNT = items.AMOUNT.ToString(),
                                        SUM_AMOUNT = SumA.ToString(),
                                        COPS_ID = items.COPS_ID.ToString(),
                                        AMOUNT_TYPE = items.AMOUNT_TYPE,
                                    });
                                }
                                else
                                {
                                    // The item's AMOUNT is added only when the total is not yet
                                    // positive or ATU payment is on. Otherwise the row is added
                                    // but SumA does not change.
                                    if (SumA <= 0 || payATU)
                                    {
                                        SumA = SumA + double.Parse(items.AMOUNT.ToString());
                                    }

                                    lst.Add(new V_PAYMENT_PARAM()
                                    {
                                        POLICY = PolicyNo,
                                        POLICY_ID = _id.ToString(),
                                        AMOUNT = items.AMOUNT.ToString(),
                                        SUM_AMOUNT = SumA.ToString(),
                                        COPS_ID = items.COPS_ID.ToString(),
                                        AMOUNT_TYPE = items.AMOUNT_TYPE,
                                    });
                                }
                            }
                            else
                            {
                                // With no PAY_OPTION, every PMI/PPM amount is added. For example,
                                // 0 + 1,000 gives a SumA of 1000.
                                SumA = SumA + double.Parse(items.AMOUNT.ToString());
                                lst.Add(new V_PAYMENT_PARAM()
                                {
                                    POLICY = PolicyNo,
                                    POLICY_ID = _id.ToString(),
                                    AMOUNT = items.AMOUNT.ToString(),
                                    SUM_AMOUNT = SumA.ToString(),
                                    COPS_ID = items.COPS_ID.ToString(),
                                    AMOUNT_TYPE = items.AMOUNT_TYPE,
                                });
                            }
                        }
                    }
                    else
                    if (items.AMOUNT_TYPE == "ADH")
                    {
                        // ADH claims AMOUNT_TYPE only when nothing set it earlier. After a PPM
                        // item, AMOUNT_TYPE stays "PPM" even though an ADH item follows.
                        if (string.IsNullOrEmpty(this.AMOUNT_TYPE))
                        {
                            this.AMOUNT_TYPE = items.AMOUNT_TYPE;
                            this.StkPH.IsVisible = false;
                        }

                        LbPremium.Text = items.AMOUNT.HasValue
                            ? items.AMOUNT.ToString().StringToMoney() + " บาท"
                            : "-";

                        string YR = items.POL_YR.ToString();
                        string LT = items.POL_LT.ToString();

                        this.Lbyrlt.Text = (YR == "" ? "-" : YR) + "/" + (LT == "" ? "-" : LT);

                        UlFlg.ATU_FLG = true; //ต้อง true เสมอ
                        payATU = true;      //ชำระ ATU ด้วย
                        unlFlg = true;
                        this.SL_ATU.IsVisible = true;
                        this.GD_ATU.IsVisible = true;

                        // A non-empty PAY_ATU other than "0" is added to SumA and gets its own
                        // row. It carries this ADH item's COPS_ID and "ADH" as its type.
                        if (!string.IsNullOrEmpty(PAY_ATU) && PAY_ATU != "0")
                        {
                            SumA = SumA + double.Parse(PAY_ATU.ToString());
                            lst.Add(new V_PAYMENT_PARAM()
                            {
                                POLICY = PolicyNo,
                                POLICY_ID = _id.ToString(),
                                AMOUNT = PAY_ATU.ToString(),
                                SUM_AMOUNT = SumA.ToString(),
                                COPS_ID = items.COPS_ID.ToString(),
                                AMOUNT_TYPE = items.AMOUNT_TYPE,
                            });
                        }
                        else if (null != bankData.PAY_OPTION)
                        {
                            // With no ATU amount and a PAY_OPTION set, the ATU rows that were just
                            // shown are hidden again.
                            this.SL_ATU.IsVisible = false;
                            this.GD_ATU.IsVisible = false;
                        }

                        if (dataPayment.BC_PREMIUM.IsNotNull())
                        {
                            this.SL_RP.IsVisible = true;
                            this.Lb3.IsVisible = true;
                            this.Image1.IsVisible = true;
                            this.LbRP.IsVisible = true;
                            LbRP.Text = dataPayment.BC_PREMIUM + " บาท";
                            UlFlg.RP_FLG = true;
                            // AllowThousands accepts group separators only. For example, "12,000"
                            // becomes "12000", while "12,000.50" or a signed value throws and ends
                            // in the alert.
                            UlFlg.PAY_RP = int.Parse(dataPayment.BC_PREMIUM, NumberStyles.AllowThousands,
                                    new CultureInfo("en-au")).ToString();
                        }
                        else
                        {
                            this.SL_RP.IsVisible = false;
                            this.Lb3.IsVisible = false;
                            this.Image1.IsVisible = false;
                            this.LbRP.IsVisible = false;
                            UlFlg.RP_FLG = false;
                            UlFlg.PAY_RP = null;
                        }

                        // Follows the same pattern as the BC_PREMIUM block: the RTU rows and
                        // UlFlg.RTU_FLG/PAY_RTU are set from REGULAR_PREMIUM or cleared when it is
                        // absent.
                        if (dataPayment.REGULAR_PREMIUM.IsNotNull())
                        {
                            this.SL_RTU.IsVisible = true;
                            this.Lb4.IsVisible = true;
                            this.Image2.IsVisible = true;
                            this.LbRTU.IsVisible = true;
                            LbRTU.Text = dataPayment.REGULAR_PREMIUM + " บาท";
                            UlFlg.RTU_FLG = true;
                            UlFlg.PAY_RTU = int.Parse(dataPayment.REGULAR_PREMIUM, NumberStyles.AllowThousands,
                                       new CultureInfo("en-au")).ToString();
                        }
                        else
                        {
                            this.SL_RTU.IsVisible = false;
                            this.Lb4.IsVisible = false;
                            this.Image2.IsVisible = false;
                            this.LbRTU.IsVisible = false;
                            UlFlg.RTU_FLG = false;
                            UlFlg.PAY_RTU = null;
                        }
                    }
                }

                #region Setup Paymode, PC: Premcal

                // The options model passed to the bank-pay button is built from this first payment
                // record alone, not from the per-item loop.
                string payMode = dataPayment.P_MODE;
                string premium = dataPayment.T_PREMIUM.ToString();
                string summ = dataPayment.INFSUMM.ToString();

                var Data = new PaymentOptionModel()
                {
                    planId = dataPayment.PLAN,
                    payMode = payMode,
                    premium = premium,
                    summ = summ,
                    CREDIT_CARD_FLG = dataPayment.CREDIT_CARD_FLG
                };

                #endregion

                // A zero total is shown as a plain "0" without money formatting.
                LbSumAll.Text = SumA == 0
                    ? "0"
                    : SumA.ToString().StringToMoney();

                // Copies the final total into sumAmount before the rows are added and the flags
                // are checked.
                sumAmount = this.SumA;
                // All four conditions must hold. For example, a PPM item followed by an ADH item
                // on a monthly ("12") mode with a PH status sets "Y", because AMOUNT_TYPE stays
                // "PPM" while unlFlg is true.
                if (AMOUNT_TYPE != "ADH" && Check10PH_FLG && dataPayment.P_MODE == "12" && unlFlg)
                {
                    UlFlg.UNL_PH_MONTH_FLG = "Y";
                }

                // When there is no PMO row, its label, amount and box are hidden.
                if (other != null)
                {
                    lst.Add(other);
                }
                else
                {
                    LbPMO.IsVisible = false;
                    LbPMOMoney.IsVisible = false;
                    BxPMO.IsVisible = false;
                }

                // When there is no discount row, its label, amount and box are hidden.
                if (discount != null)
                {
                    lst.Add(discount);
                }
                else
                {
                    LbDiscount.IsVisible = false;
                    LbDiscountMoney.IsVisible = false;
                    BxDiscount.IsVisible = false;
                }

                // Every row, including the discount and PMO rows added just above, gets the final
                // SumA. The running totals written while building are overwritten.
                foreach (var x in lst)
                {
                    x.SUM_AMOUNT = SumA.ToString();
                }

                // Without an ADH item, all RP, RTU and ATU rows and the fund switch stack are
                // hidden, whatever the loop set.
                if (!unlFlg)
                {
                    this.SL_RP.IsVisible = false;
                    this.Lb3.IsVisible = false;
                    this.Image1.IsVisible = false;
                    this.LbRP.IsVisible = false;

                    this.SL_RTU.IsVisible = false;
                    this.Lb4.IsVisible = false;
                    this.Image2.IsVisible = false;
                    this.LbRTU.IsVisible = false;

                    this.SL_ATU.IsVisible = false;
                    this.Lb5.IsVisible = false;
                    this.Image3.IsVisible = false;
                    this.GD_ATU.IsVisible = false;

                    StkFundSW.IsVisible = false;
                }
                else
                {
                    StkFundSW.IsVisible = true;
                }

                // When ADH ended up as AMOUNT_TYPE, RP and RTU are cleared both on screen and in
                // UlFlg. This overrides what the BC_PREMIUM and REGULAR_PREMIUM blocks set, so
                // only ATU can remain.
                if (AMOUNT_TYPE == "ADH")
                {
                    this.SL_RP.IsVisible = false;
                    this.Lb3.IsVisible = false;
                    this.Image1.IsVisible = false;
                    this.LbRP.IsVisible = false;
                    UlFlg.RP_FLG = false;
                    UlFlg.PAY_RP = null;

                    this.SL_RTU.IsVisible = false;
                    this.Lb4.IsVisible = false;
                    this.Image2.IsVisible = false;
                    this.LbRTU.IsVisible = false;
                    UlFlg.RTU_FLG = false;
                    UlFlg.PAY_RTU = null;
                }

                // SumAllPay runs after SumA, the rows and UlFlg are final.
                SumAllPay();
                // Detaches the previous handler first, so repeated refreshes leave one
                // subscription. That subscription holds only this call's Data and lst. On the
                // first call the field is null and removing it has no effect.
                this.SelectBankPay.Clicked -= _selectBankPayHandler;
                _selectBankPayHandler = (s, e) => SelectBankPay_Clicked(Data, lst);
                this.SelectBankPay.Clicked += _selectBankPayHandler;
            }
            catch (Exception ex)
            {
                // Any failure, including an empty Payments list or a parse error, shows its
                // message in an alert instead of being rethrown.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");

            }
            finally
            {
                // Runs after the alert is closed, or after the handler is wired when nothing
                // failed.
                await HideLoading();
            }
        }

        #region การชำระเงิน
        /// <summary>
        /// Contains no await, so it completes synchronously.
        /// </summary>
        private async Task<V_payment> SetPayValue(V_payment v_payment)
        {
            // tPy refers to the same object as v_payment, so every change below also changes the
            // caller's object. Each object should pass through here once; a second pass would
            // encrypt PAY_OPTION again.
            var tPy = v_payment;

            // PAY_OPTION is encrypted without a check, while MOBILE_PLATFORM is encrypted only
            // when non-empty.
            tPy.PAY_OPTION = publicClassApi.EncryptQueryString(tPy.PAY_OPTION);

            if (!string.IsNullOrEmpty(tPy.MOBILE_PLATFORM))
            {
                tPy.MOBILE_PLATFORM = publicClassApi.EncryptQueryString(tPy.MOBILE_PLATFORM);

            }

            // The collection entries are passed through ObjCoppy into a new list. Only the new
            // list's entries are encrypted and assigned back.
            var newLst = new List<V_PAYMENT_PARAM>();
            foreach (var items in tPy.V_ONLINE_PAYMENT_Collection)
            {
                newLst.Add(items.ObjCoppy());
            }

            // Encrypts AMOUNT, AMOUNT_TYPE, SUM_AMOUNT, COPS_ID and POLICY_ID on each entry.
            // POLICY is left as it is.
            foreach (var items in newLst)
            {
                items.AMOUNT = publicClassApi.EncryptQueryString(items.AMOUNT);
                items.AMOUNT_TYPE = publicClassApi.EncryptQueryString(items.AMOUNT_TYPE);
                items.SUM_AMOUNT = publicClassApi.EncryptQueryString(items.SUM_AMOUNT);
                items.COPS_ID = publicClassApi.EncryptQueryString(items.COPS_ID);
                items.POLICY_ID = publicClassApi.EncryptQueryString(items.POLICY_ID);
            }

            tPy.V_ONLINE_PAYMENT_Collection = newLst;

            // Everything from here on depends on UL_Premium_Flg. When it is null, the payment goes
            // out with only the fields encrypted above.
            if (v_payment.UL_Premium_Flg != null)
            {
                // Reads the page-level AMOUNT_TYPE left by Refresh, not a value on v_payment.
                // ADH_FLG therefore holds the encrypted text "ADH".
                if (this.AMOUNT_TYPE == "ADH")
                {
                    tPy.ADH_FLG = publicClassApi.EncryptQueryString(AMOUNT_TYPE);
                }

                if (!string.IsNullOrEmpty(v_payment.UL_Premium_Flg.FIF_FLG))
                {
                    tPy.FIF_FLG = publicClassApi.EncryptQueryString(v_payment.UL_Premium_Flg.FIF_FLG);
                }

                if (!string.IsNullOrEmpty(v_payment.UL_Premium_Flg.RISK_FLG))
                {
                    tPy.RISK_FLG = publicClassApi.EncryptQueryString(v_payment.UL_Premium_Flg.RISK_FLG);
                }

                if (!string.IsNullOrEmpty(v_payment.UL_Premium_Flg.AFR_FLG))
                {
                    tPy.AFR_FLG = publicClassApi.EncryptQueryString(v_payment.UL_Premium_Flg.AFR_FLG);
                }

                if (!string.IsNullOrEmpty(v_payment.UL_Premium_Flg.UNL_PH_MONTH_FLG))
                {
                    tPy.UNL_PH_MONTH_FLG = publicClassApi.EncryptQueryString(v_payment.UL_Premium_Flg.UNL_PH_MONTH_FLG);
                }

                // GUID is copied without encryption, unlike the other flags.
                if (!string.IsNullOrEmpty(v_payment.UL_Premium_Flg.GUID))
                {
                    tPy.GUID = v_payment.UL_Premium_Flg.GUID;
                }

                // Can hold up to three entries, in the order BP, RTU/"RT" and ATU/"AT". Each one
                // is added only when its flag is true and its amount string is non-empty.
                var ULs = new List<UL_Premium>();

                if (v_payment.UL_Premium_Flg.RP_FLG && !string.IsNullOrEmpty(v_payment.UL_Premium_Flg.PAY_RP))
                {
                    var Ul_RP = new UL_Premium();
                    Ul_RP.PREMIUM_TYPE = publicClassApi.EncryptQueryString("BP");
                    Ul_RP.PREMIUM = publicClassApi.EncryptQueryString(v_payment.UL_Premium_Flg.PAY_RP);

                    // A null or empty fund list leaves PREMIUM_FUND unset. Each fund carries its
                    // code, the constant selection value "U" and its proportion, all encrypted.
                    if (v_payment.UL_Premium_Flg.RP_Fund != null && v_payment.UL_Premium_Flg.RP_Fund.Any())
                    {
                        var Ul_RPs = new List<UL_Premium_Fund>();
                        foreach (var item in v_payment.UL_Premium_Flg.RP_Fund)
                        {
                            var fund = new UL_Premium_Fund();
                            fund.FUND_CODE = publicClassApi.EncryptQueryString(item.FUND_CODE);
                            fund.SEL_FUND_FLG = publicClassApi.EncryptQueryString("U");
                            fund.RQ_PROPORTION = publicClassApi.EncryptQueryString(item.PROPORTION);
                            Ul_RPs.Add(fund);
                        }
                        Ul_RP.PREMIUM_FUND = Ul_RPs.ToArray();
                    }

                    ULs.Add(Ul_RP);
                }

                if (v_payment.UL_Premium_Flg.RTU_FLG && !string.IsNullOrEmpty(v_payment.UL_Premium_Flg.PAY_RTU))
                {
                    var Ul_RTU = new UL_Premium();
                    Ul_RTU.PREMIUM_TYPE = publicClassApi.EncryptQueryString("RT");
                    Ul_RTU.PREMIUM = publicClassApi.EncryptQueryString(v_payment.UL_Premium_Flg.PAY_RTU);

                    if (v_payment.UL_Premium_Flg.RTU_Fund != null && v_payment.UL_Premium_Flg.RTU_Fund.Any())
                    {
                        var Ul_RTUs = new List<UL_Premium_Fund>();
                        foreach (var item in v_payment.UL_Premium_Flg.RTU_Fund)
                        {
                            var fund = new UL_Premium_Fund();
                            fund.FUND_CODE = publicClassApi.EncryptQueryString(item.FUND_CODE);
                            fund.SEL_FUND_FLG = publicClassApi.EncryptQueryString("U");
                            fund.RQ_PROPORTION = publicClassApi.EncryptQueryString(item.PROPORTION);
                            Ul_RTUs.Add(fund);
                        }
                        Ul_RTU.PREMIUM_FUND = Ul_RTUs.ToArray();
                    }

                    ULs.Add(Ul_RTU);
                }

                if (v_payment.UL_Premium_Flg.ATU_FLG && !string.IsNullOrEmpty(v_payment.UL_Premium_Flg.PAY_ATU))
                {
                    var Ul_ATU = new UL_Premium();
                    Ul_ATU.PREMIUM_TYPE = publicClassApi.EncryptQueryString("AT");
                    Ul_ATU.PREMIUM = publicClassApi.EncryptQueryString(v_payment.UL_Premium_Flg.PAY_ATU);

                    if (v_payment.UL_Premium_Flg.ATU_Fund != null && v_payment.UL_Premium_Flg.ATU_Fund.Any())
                    {
                        var Ul_ATUs = new List<UL_Premium_Fund>();
                        foreach (var item in v_payment.UL_Premium_Flg.ATU_Fund)
                        {
                            var fund = new UL_Premium_Fund();
                            fund.FUND_CODE = publicClassApi.EncryptQueryString(item.FUND_CODE);
                            fund.SEL_FUND_FLG = publicClassApi.EncryptQueryString("U");
                            fund.RQ_PROPORTION = publicClassApi.EncryptQueryString(item.PROPORTION);
                            Ul_ATUs.Add(fund);
                        }
                        Ul_ATU.PREMIUM_FUND = Ul_ATUs.ToArray();
                    }

                    ULs.Add(Ul_ATU);
                }

                // Even when no premium qualifies, an empty array is set rather than null.
                tPy.UL_Premium_Collection = ULs.ToArray();

                #region ลบ กรมธรรม์ ULP
                // Because v_payment and tPy are the same object, the returned payment no longer
                // has UL_Premium_Flg, and a later call skips this whole block.
                v_payment.UL_Premium_Flg = null;
                #endregion

            }

            // Returns the same instance it was given, now partly encrypted.
            return tPy;
        }

        #endregion
        #region Responsive
        /// <summary>
        /// Attaches the Entry1 text handler and then changes layout only for tablet and phone
        /// idioms; any other idiom keeps the XAML layout.
        /// </summary>
        private void Responsive()
        {
            Entry1.TextChanged += Entry1_TextChanged;

            // Tablet layout uses a taller title row, 40-unit outer margins on the labels, 25×25
            // icons and a larger bank-pay button.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                RowTitle.Height = 65;

                LbTitle.Margin = new Thickness(40, 20, 40, 15);
                LbPolicyID.Margin = new Thickness(30, 5, 30, 5);

                Lb1.Margin = new Thickness(40, 15, 10, 15);
                LbPremium.Margin = new Thickness(10, 15, 40, 15);

                LbPMO.Margin = new Thickness(40, 15, 10, 15);
                Lb2.Margin = new Thickness(40, 15, 10, 15);
                Lbyrlt.Margin = new Thickness(10, 15, 40, 15);
                LbPMOMoney.Margin = new Thickness(10, 15, 40, 15);

                BtClick.Height = 75;
                SelectBankPay.FontSize = 35;

                LbDiscount.Margin = new Thickness(40, 15, 10, 15);
                LbDiscountMoney.Margin = new Thickness(10, 15, 40, 15);

                Lb3.Margin = new Thickness(40, 15, 10, 15);

                Image1.Margin = new Thickness(0, 0, 10, 5);
                Image1.HeightRequest = 25;
                Image1.WidthRequest = 25;
                LbRP.Margin = new Thickness(10, 15, 40, 15);

                Lb4.Margin = new Thickness(40, 15, 0, 15);
                LbRTU.Margin = new Thickness(10, 15, 40, 15);
                Image2.Margin = new Thickness(0, 0, 10, 5);
                Image2.HeightRequest = 25;
                Image2.WidthRequest = 25;

                Lb5.Margin = new Thickness(40, 15, 10, 15);
                Entry1.Margin = new Thickness(5, 15, 0, 0);
                Image3.Margin = new Thickness(0, 0, 10, 5);
                Image3.HeightRequest = 25;
                Image3.WidthRequest = 25;

                Lb11.Margin = new Thickness(10, 15, 40, 15);
                Entry1.Margin = new Thickness(5, 15, 0, 0);
            }

            // On phones, negative right padding on Lb4 and Lb5 pulls the labels toward the next
            // element, and GD_ATU gets its own padding.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Lb4.Padding = new Thickness(0, 0, -5, 0);
                Lb5.Padding = new Thickness(0, 0, -5, 0);
                GD_ATU.Padding = new Thickness(40, 0, 10, 10);
            }
        }
        #endregion
        #region CheckClick
        /// <summary>
        /// FlagClick is false while the push is awaited, so taps during navigation are ignored. The
        /// analytics event is sent only after PushAsync completes.
        /// </summary>
        private async void DetailSelect_Clicked(int id)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new InsuranceDetail(id), false);
                eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_tab-รายละเอียดกรมธรรม์", null, LbTitle.Text ?? "",null, null, null, null, null));
                FlagClick = true;
            }
        }

        /// <summary>
        /// Nothing is awaited here, so FlagClick is cleared and restored within the same call. The
        /// method only records the payment-tab analytics event, and LbTitle.Text falls back to ""
        /// when null.
        /// </summary>
        private async void PaymentTabSelect_Clicked()
        {
            if (FlagClick)
            {
                FlagClick = false;
                eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_tab-ชำระเงิน", null, LbTitle.Text?? "", null, null, null, null, null));
                FlagClick = true;
            }
        }

        /// <summary>
        /// Parses with the current culture and returns the result with group separators removed.
        /// For example, under a culture that uses comma grouping and dot decimals, "1,234.50" gives
        /// "1234.5". Null or unparsable input returns "0" instead of throwing.
        /// </summary>
        private string ConvertToOnlyNumber(string val)
        {
            try
            {
                double num = double.Parse(val);
                return num.ToString();
            }
            catch
            {
                return "0";
            }
        }
        #endregion
    }
}
