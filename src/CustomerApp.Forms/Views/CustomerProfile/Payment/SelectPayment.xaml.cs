/*
 * Shows the payment options for one insurance policy as tappable cards under an Online tab and an
 * Offline tab, and opens the matching payment page when a card is tapped. Each time the page
 * appears with a connection, RefreshData posts the encrypted plan values to GetPayOption, turns
 * the returned options into BankModel entries and may add a recurring credit-card entry.
 * DisplayBankPay then draws only the entries for the active tab, which it reads from the label
 * colours the two tab handlers set. Tapping a recurring card first reserves an order reference
 * through AddRefRecurringAsync and then opens PayMentFrom. Other cards open InsurancePayment or
 * InsurancePaydayloan, depending on the pay type. A single FlagClick gate is shared by all tab and
 * card taps.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using PanCardView.Controls;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace CustomerApp.Views.CustomerProfile.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPayment : ContentPage
    {
        /// <summary>
        /// Shared tap gate for both tabs and every card: a handler clears it while it runs and sets
        /// it again when done, so a tap that arrives while another handler is still running is
        /// ignored. For card taps it is only restored in the finally block, after the awaited
        /// navigation.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Policy id; it is passed to InsurancePayment and InsurancePaydayloan and is sent
        /// encrypted as policyid in the product-type lookup.
        /// </summary>
        private int _id;
        /// <summary>
        /// Picks the card-tap branch and the recurring rule: 1 and 2 each have their own path, and
        /// any other value neither adds a recurring option nor navigates.
        /// </summary>
        private int _payType;
        /// <summary>
        /// Replaced with a new list at the start of each RefreshData; DisplayBankPay filters it by
        /// OPTION_TYPE for the active tab.
        /// </summary>
        private List<BankModel> lstData;
        /// <summary>
        /// Plan values sent to GetPayOption. Pay1 and Pay2 are copied onto every option,
        /// CREDIT_CARD_FLG decides recurring handling, and AddRefRecurringAsync writes ORDER_REF
        /// here before the object is handed to PayMentFrom.
        /// </summary>
        private PaymentOptionModel dataS;
        /// <summary>
        /// Payment rows used as V_ONLINE_PAYMENT_Collection for AddRefBefore and passed on to
        /// PayMentFrom; only the second constructor assigns them.
        /// </summary>
        private List<V_PAYMENT_PARAM> bankDataS;
        /// <summary>
        /// When set, it is attached to every displayed option, and its PAY_ATU decides whether pay
        /// type 1 offers the recurring option.
        /// </summary>
        private UL_Premium_FLG UlFlg = null;
        private IEventTracker eventTracker;
        private string _planname = string.Empty;
        /// <summary>
        /// Constructor without payment rows or UL flags, so bankDataS and UlFlg stay null.
        /// </summary>
        public SelectPayment(object data, int id, int payType, string planname)
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "SelectPayment", this, true, false, false);
            // The as cast gives null for anything that is not a PaymentOptionModel; RefreshData
            // then skips the fetch and only redraws an empty list.
            dataS = data as PaymentOptionModel;
            _id = id;
            _payType = payType;
            _planname = planname;

            eventTracker = DependencyService.Get<IEventTracker>();
            
            // Online tab. It restyles and redraws only when Bx1 does not already have the
            // highlight colour, so tapping the active tab just logs the event. The colours are
            // state: DisplayBankPay shows online options exactly when LabelPayOffline is white.
            StkPayOnline.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        if (Bx1.BackgroundColor != Color.FromHex("#CAD400"))
                        {
                            Bx1.BackgroundColor = Color.FromHex("#CAD400");
                            LabelPayOnline.TextColor = Color.FromHex("#0057a8");
                            Bx2.BackgroundColor = Color.FromHex("#4fc3f7");
                            LabelPayOffline.TextColor = Color.White;
                            LbLine.Text = "ช่องทาง Online";
                            lbFig.IsVisible = false;
                            // LabelPayOffline has just become white, so this redraw keeps only the
                            // ONLINE options.
                            DisplayBankPay();
                        }

                        // Sent on every accepted tap, whether or not the tab changed.
                        this.eventTracker.SendEvent(
                            "insurance_policy_detail",
                            Utility.SetFirebaseAnalyticParam($"click-policy_detail_payment_tab-ข่องทาง Oniline", planName: _planname ?? ""));

                        FlagClick = true;
                    }
                })
            });
            // Offline tab, the mirror of the online handler; it acts only when Bx1 currently holds
            // the highlight, that is, when the online tab is active.
            StkPayOffline.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        if (Bx1.BackgroundColor == Color.FromHex("#CAD400"))
                        {
                            Bx2.BackgroundColor = Color.FromHex("#CAD400");
                            LabelPayOffline.TextColor = Color.FromHex("#0057a8");
                            Bx1.BackgroundColor = Color.FromHex("#4fc3f7");
                            LabelPayOnline.TextColor = Color.White;
                            LbLine.Text = "ช่องทาง Offline";
                            // lbFig is shown only while the offline tab is active.
                            lbFig.IsVisible = true;
                            // LabelPayOffline is no longer white, so the redraw keeps every option
                            // whose type is not ONLINE.
                            DisplayBankPay();
                        }

                        this.eventTracker.SendEvent(
                            "insurance_policy_detail",
                            Utility.SetFirebaseAnalyticParam($"click-policy_detail_payment_tab-ข่องทาง Offline", planName: _planname ?? ""));

                        FlagClick = true;
                    }
                })
            });
        }
        /// <summary>
        /// Same setup as the first constructor, plus the payment rows needed by the recurring path
        /// and optional UL flags; the tab handlers are identical.
        /// </summary>
        public SelectPayment(object data , object paymentData, int id, int payType, string planname,UL_Premium_FLG uL = null)
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "SelectPayment", this, true, false, false);
            dataS = data as PaymentOptionModel;
            // The as cast leaves bankDataS null unless paymentData is a List<V_PAYMENT_PARAM>.
            bankDataS = paymentData as List<V_PAYMENT_PARAM>;
            _id = id;
            _payType = payType;
            _planname = planname;
            UlFlg = uL;
            eventTracker = DependencyService.Get<IEventTracker>();

            StkPayOnline.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        if (Bx1.BackgroundColor != Color.FromHex("#CAD400"))
                        {
                            Bx1.BackgroundColor = Color.FromHex("#CAD400");
                            LabelPayOnline.TextColor = Color.FromHex("#0057a8");
                            Bx2.BackgroundColor = Color.FromHex("#4fc3f7");
                            LabelPayOffline.TextColor = Color.White;
                            LbLine.Text = "ช่องทาง Online";
                            lbFig.IsVisible = false;
                            DisplayBankPay();
                        }

                        this.eventTracker.SendEvent(
                            "insurance_policy_detail",
                            Utility.SetFirebaseAnalyticParam($"click-policy_detail_payment_tab-ข่องทาง Oniline", planName: _planname ?? ""));

                        FlagClick = true;
                    }
                })
            });
            StkPayOffline.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        if (Bx1.BackgroundColor == Color.FromHex("#CAD400"))
                        {
                            Bx2.BackgroundColor = Color.FromHex("#CAD400");
                            LabelPayOffline.TextColor = Color.FromHex("#0057a8");
                            Bx1.BackgroundColor = Color.FromHex("#4fc3f7");
                            LabelPayOnline.TextColor = Color.White;
                            LbLine.Text = "ช่องทาง Offline";
                            lbFig.IsVisible = true;
                            DisplayBankPay();
                        }

                        this.eventTracker.SendEvent(
                            "insurance_policy_detail",
                            Utility.SetFirebaseAnalyticParam($"click-policy_detail_payment_tab-ข่องทาง Offline", planName: _planname ?? ""));

                        FlagClick = true;
                    }
                })
            });

        }

        /// <summary>
        /// Declared async void and not awaited by OnAppearing. Every exception is caught and shown
        /// as an alert, and the loading popup is hidden in finally whatever the outcome.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // A fresh list on each refresh keeps options from piling up when the page appears
                // again.
                lstData = new List<BankModel>();
                // GET OPTION
                if (dataS != null)
                {
                    // A separate request object is built so that dataS keeps its plain values;
                    // each of the four fields is encrypted before posting.
                    PaymentOptionModel paramPayOption = new PaymentOptionModel
                    {
                        planId = publicClassApi.EncryptQueryString(dataS.planId),
                        payMode = publicClassApi.EncryptQueryString(dataS.payMode),
                        premium = publicClassApi.EncryptQueryString(dataS.premium),
                        summ = publicClassApi.EncryptQueryString(dataS.summ)
                    };
                    var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetPayOption/", paramPayOption);
                    var jsonDoc = Newtonsoft.Json.Linq.JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        // A JSON boolean true turns into the string "True" through ToString, so
                        // only a real success status goes on.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            // The output field holds a JSON string, so it is parsed a second time
                            // to reach the option collection.
                            var resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                            if (resourceSer != null)
                            {
                                var resource = resourceSer["V_PAY_OPTION_Collection"];
                                // Each returned element becomes one card. OPTION_TYPE is
                                // uppercased so the "ONLINE" comparisons in DisplayBankPay match
                                // whatever case the service returns.
                                for (int i = 0; i < resource.Count(); i++)
                                {
                                    var dt = new BankModel();
                                    dt.PAY_OPTION = resource[i]["PAY_OPTION"].ToString();
                                    dt.DESCRIPTION = resource[i]["DESCRIPTION"].ToString();
                                    dt.OPTION_TYPE = resource[i]["OPTION_TYPE"].ToString().ToUpper();
                                    dt.Pay1 = dataS.Pay1;
                                    dt.Pay2 = dataS.Pay2;
                                    lstData.Add(dt);
                                }

                                // Pay type 1 with credit card flag Y offers recurring when there
                                // are no UL flags, or when PAY_ATU is null, blank or "0"; any
                                // other PAY_ATU value suppresses it.
                                if (dataS.CREDIT_CARD_FLG == "Y" && _payType == 1)
                                {
                                    if (UlFlg != null)
                                    {
                                        if (string.IsNullOrEmpty(UlFlg.PAY_ATU) || string.IsNullOrWhiteSpace(UlFlg.PAY_ATU) || UlFlg.PAY_ATU == "0")
                                            CreateRecurringIcon();
                                    }
                                    else
                                        CreateRecurringIcon();
                                }
                                else if (dataS.CREDIT_CARD_FLG == "Y" && _payType == 2)
                                {

                                    // Pay type 2 offers recurring only when Pay1 is zero or not
                                    // numeric and Pay2 is positive. For example, Pay1 "0" and Pay2
                                    // "1500" gives 0 and 1500, so the option is added; Pay1 "200"
                                    // suppresses it.
                                    if (ConvertToOnlyNumber(dataS.Pay1) == 0 && ConvertToOnlyNumber(dataS.Pay2) > 0)
                                    {
                                        CreateRecurringIcon();
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs even when dataS is null or the status is not True, so the grid is cleared
                // and redrawn from whatever lstData holds.
                DisplayBankPay();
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
        /// <summary>
        /// Encrypts PAY_OPTION in place on the object it receives. It passes each payment row
        /// through ObjCoppy, encrypts five fields on the results, and sets those as the object's
        /// collection. Nothing is awaited, so it finishes synchronously.
        /// </summary>
        private async Task<V_payment> SetPayValue(V_payment v_payment)
        {
            V_payment tPy = v_payment;

            tPy.PAY_OPTION = publicClassApi.EncryptQueryString(tPy.PAY_OPTION);
            List<V_PAYMENT_PARAM> newLst = new List<V_PAYMENT_PARAM>();
            foreach (var items in tPy.V_ONLINE_PAYMENT_Collection)
            {
                newLst.Add(items.ObjCoppy());
            }
            foreach (var items in newLst)
            {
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
        /// Appends a made-up option whose PAY_OPTION contains "RECURRING", which is what card taps
        /// look for. Its type is ONLINE, so it appears only under the online tab.
        /// </summary>
        private void CreateRecurringIcon()
        {
            var tobj = new BankModel();
            var re = "RECURRING";
            tobj.PAY_OPTION = re;
            tobj.DESCRIPTION = "หนังสือยินยอมชำระเบี้ย / ประกันภัยผ่านบัตรเครดิต";
            tobj.OPTION_TYPE = "ONLINE".ToUpper();
            tobj.Pay1 = dataS.Pay1;
            tobj.Pay2 = dataS.Pay2;
            lstData.Add(tobj);
        }

        /// <summary>
        /// Rebuilds the whole grid from lstData for the active tab, chosen by whether
        /// LabelPayOffline is white.
        /// </summary>
        private void DisplayBankPay()
        {
            List<BankModel> lstBank = new List<BankModel>();
            if (LabelPayOffline.TextColor == Color.White)
            {

                lstBank = lstData.Where(x => x.OPTION_TYPE == "ONLINE").ToList();
            }
            else
            {
                lstBank = lstData.Where(x => x.OPTION_TYPE != "ONLINE").ToList();
            }

            // Children and both definition lists are cleared so that a redraw after a tab switch
            // or refresh starts from an empty grid.
            if (MainGrid.Children != null) MainGrid.Children.Clear();
            MainGrid.ColumnDefinitions.Clear();
            MainGrid.RowDefinitions.Clear();

            //MainGridColumnDefinitions
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Two equal columns on a phone, three on a tablet.
            if (Device.Idiom == TargetIdiom.Tablet)
                MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            int i = 0;
            foreach (var item in lstBank)
            {
                // Every card shown gets the same UL flags.
                if (UlFlg != null)
                {
                    item.UL_Premium = UlFlg;
                }
                //MainGridRowDefinitions
                if (Device.Idiom == TargetIdiom.Phone && (i % 2) == 0)
                {
                    MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                }
                else if (Device.Idiom == TargetIdiom.Tablet && (i % 3) == 0)
                {
                    MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                }
                // BankDesign receives the running index i; Children.Add below gives no row or
                // column itself.
                var card = item.BankDesign(i);
                card.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            try
                            {
                            if (_payType == 1)
                            {
                                // Pay type 1 takes the recurring path only when the plan has
                                // credit card flag Y and the option is a recurring one; the order
                                // reference must be reserved before the form opens.
                                if (dataS.CREDIT_CARD_FLG == "Y" && item.PAY_OPTION.Contains("RECURRING"))
                                {
                                    //CALL API SAVE ORDER
                                    bool chk = await AddRefRecurringAsync();

                                    if (chk)
                                    {
                                        bool UNLCheck = false;

                                        // The policy id is encrypted and the customer id is taken
                                        // from UserId.MyProperty to look up the product type.
                                        var paramPolicyId = new
                                        {
                                            policyid = publicClassApi.EncryptQueryString(_id.ToString()),
                                            custid = UserId.MyProperty
                                        };

                                        var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetCustomerPolicyDetail/ProductType", paramPolicyId);
                                        // A response that fails to deserialize is ignored and
                                        // leaves UNLCheck false, so the plain PayMentFrom is
                                        // opened.
                                        try
                                        {
                                            var cusPolicyDetail = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomerPolicyProductType_Res>(jsonDocs);
                                            if (cusPolicyDetail.status)
                                            {
                                                // Only product type "UNL" opens PayMentFrom in "UNL"
                                                // mode.
                                                if (cusPolicyDetail.output.PRODUCT_TYPE == "UNL")
                                                {
                                                    UNLCheck = true;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {

                                        }

                                        if (UNLCheck)
                                        {
                                            await Navigation.PushAsync(new PayMentFrom(dataS, bankDataS, "UNL"));
                                        }
                                        else
                                        {
                                            await Navigation.PushAsync(new PayMentFrom(dataS, bankDataS));
                                        }
                                    }
                                    else
                                        await DisplayAlert("Alert", "ไม่สามารถทำรายการนี้ได้ กรุณาลองใหม่อีกครั้ง", "OK");
                                }

                                else
                                {
                                    // Non-recurring options under pay type 1 open InsurancePayment
                                    // with the tapped option and the policy id.
                                    await Navigation.PushAsync(new InsurancePayment(item, _id));
                                }

                                // Logged after the recurring or normal path, including when the
                                // recurring path only showed the failure alert.
                                this.eventTracker.SendEvent(
                                "insurance_policy_detail",
                                Utility.SetFirebaseAnalyticParam($"click-online_payment-{item.DESCRIPTION}", planName: _planname ?? ""));

                            }
                            else if (_payType == 2)
                            {
                                // Pay type 2 recurring opens PayMentFrom in "ONE" mode once the
                                // order reference is reserved.
                                if (dataS.CREDIT_CARD_FLG == "Y" && item.PAY_OPTION.Contains("RECURRING"))
                                {
                                    //CALL API SAVE ORDER
                                    bool chk = await AddRefRecurringAsync();

                                    if (chk)
                                        await Navigation.PushAsync(new PayMentFrom(dataS, bankDataS, "ONE"));
                                    else
                                        await DisplayAlert("Alert", "ไม่สามารถทำรายการนี้ได้ กรุณาลองใหม่อีกครั้ง", "OK");
                                    
                                }

                                else
                                {
                                    // Non-recurring options under pay type 2 open
                                    // InsurancePaydayloan, which also receives the plan name.
                                    await Navigation.PushAsync(new InsurancePaydayloan(item, _id, _planname));
                                }

                                this.eventTracker.SendEvent(
                                "insurance_policy_detail",
                                Utility.SetFirebaseAnalyticParam($"click-online_payment-{item.DESCRIPTION}", planName: _planname ?? ""));
                            }

                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                            }
                            finally
                            {
                                // Restoring the gate in finally keeps later taps working after an
                                // exception or a failed reservation.
                                FlagClick = true;
                            }
                        }
                    })
                });

                MainGrid.Children.Add(card);
                // i counts drawn cards and drives both the row breaks and the index given to
                // BankDesign.
                i++;
            }
        }

        /// <summary>
        /// Posts a recurring ("RE") payment holding bankDataS and the customer id to AddRefBefore.
        /// It returns true only when the status is "True" and an output exists, and on success
        /// stores the returned ORDER_REF on dataS. Parse errors propagate to the card handler's
        /// catch.
        /// </summary>
        private async Task<bool> AddRefRecurringAsync()
        {
            string _payOption = "RE";
            V_payment PyV = new V_payment();
            PyV.PAY_OPTION = _payOption;
            PyV.V_ONLINE_PAYMENT_Collection = bankDataS;
            PyV.nameId = UserId.MyProperty;

            V_payment payList = new V_payment();
            // SetPayValue receives an ObjCoppy of PyV, and its result is what gets posted.
            payList = await SetPayValue(PyV.ObjCoppy());

            var jsonORDER_REF = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/AddRefBefore/", payList);
            var jsonsORDER_REF = Newtonsoft.Json.Linq.JObject.Parse(jsonORDER_REF);
            if (jsonsORDER_REF != null)
            {
                if (jsonsORDER_REF["status"].ToString() == "True")
                {
                    // Like GetPayOption, AddRefBefore returns its output as a JSON string that
                    // must be parsed again.
                    var resourceORDER_REF = JToken.Parse(jsonsORDER_REF["output"].ToString());
                    if (resourceORDER_REF != null)
                    {
                        // Because dataS is later handed to PayMentFrom, this reference goes with
                        // it.
                        dataS.ORDER_REF = resourceORDER_REF["ORDER_REF"].ToString();
                        return true;
                    }
                    else return false;
                }
                return false;
            }
            return false;
        }


        /// <summary>
        /// Returns 0 for any value double.Parse rejects, including null, empty or non-numeric text;
        /// parsing follows the current culture.
        /// </summary>
        private double ConvertToOnlyNumber(string val)
        {
            try
            {
                double ret = double.Parse(val);
                return ret;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs each time the page appears, including after returning from a pushed page, so
        /// options are fetched again and the grid redrawn. Without a connection it only shows the
        /// internet popup.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                // Not awaited; RefreshData handles its own errors and loading popup.
                RefreshData();

            }
        }
    }
}
