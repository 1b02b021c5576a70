/*
 * Shows the payable balances for one policy and lets the user enter two whole-number amounts, with
 * their running total shown in Lb13. Each time the page appears it checks the connection and
 * login, then Refresh loads payment data and binds the pay button to the loaded plan details and a
 * list of payment parameters. The two-argument constructor opens an empty form. The three-argument
 * constructor receives a BankModel whose Pay1/Pay2 amounts are restored into the entries and whose
 * bank view is placed in MainGridPay. The pay button's handler is replaced on every refresh, so
 * only the latest data is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsurancePaydayloan : ContentPage
    {
        /// <summary>
        /// Page id as given; written as POLICY_ID text into every payment parameter built by
        /// Refresh.
        /// </summary>
        int _id = 0;
        /// <summary>
        /// The same id widened to long for the GetDataPayment request.
        /// </summary>
        long _PolicyId;
        IEventTracker eventTracker;
        /// <summary>
        /// Starts as an empty model so Refresh can read PAY_OPTION when the page was opened without
        /// bank data; the bank-data constructor replaces it.
        /// </summary>
        BankModel bankData = new BankModel();
        /// <summary>
        /// Set to 1 only by the constructor that receives bank data.
        /// </summary>
        int _Ty = 0;
        /// <summary>
        /// Kept so Refresh can detach the previous lambda before attaching a new one; without it
        /// every appearance would add another handler, and one tap would run the payment once per
        /// refresh.
        /// </summary>
        EventHandler _selectBankPayHandler;
        string _Planname = string.Empty;
        public InsurancePaydayloan(int id, string planname)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsurancePaydayloan", this);
            var detailSelect = new TapGestureRecognizer();
            // The tap captures the constructor's id argument, not the field.
            detailSelect.Tapped += (s, e) => DetailSelect_Clicked(id);
            LabelDetail.GestureRecognizers.Add(detailSelect);

            var PaymentTabSelect = new TapGestureRecognizer();
            PaymentTabSelect.Tapped += (s, e) => PaymentTabSelect_Clicked();
            LabelPayment.GestureRecognizers.Add(PaymentTabSelect);

            _id = id;
            _PolicyId = Convert.ToInt64(id);
            _Planname = planname;
            eventTracker = DependencyService.Get<IEventTracker>();
            Image1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // FlagClick blocks a second push while the first navigation is awaited and is
                    // set back once it completes, so a double tap opens one detail page.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new InsurancePaydayloanPlaymentDetail(), false);
                        FlagClick = true;
                    }
                })
            });
            Responsive();
        }
        /// <summary>
        /// Used after a bank is chosen: restores the entered amounts and shows the chosen bank's
        /// view.
        /// </summary>
        public InsurancePaydayloan(object data, int id, string planname)
        {
            InitializeComponent();
            _Ty = 1;
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsurancePaydayloan", this);
            var detailSelect = new TapGestureRecognizer();
            detailSelect.Tapped += (s, e) => DetailSelect_Clicked(id);
            LabelDetail.GestureRecognizers.Add(detailSelect);

            var PaymentTabSelect = new TapGestureRecognizer();
            PaymentTabSelect.Tapped += (s, e) => PaymentTabSelect_Clicked();
            LabelPayment.GestureRecognizers.Add(PaymentTabSelect);

            _id = id;
            _PolicyId = Convert.ToInt64(id);
            _Planname = planname;
            eventTracker = DependencyService.Get<IEventTracker>();
            bankData = data as BankModel;
            // These assignments run before Responsive subscribes TextChanged, so no validation
            // fires here and the total is computed by the explicit SumAllPay call.
            Entry1.Text = bankData.Pay1;
            Entry2.Text = bankData.Pay2;
            SumAllPay();
            // The grid is cleared and rebuilt as two star columns and one auto-height row, with a
            // third star column on tablets, and then gets the single view from BankDesign.
            MainGridPay.Children.Clear();
            MainGridPay.ColumnDefinitions.Clear();
            MainGridPay.RowDefinitions.Clear();
            MainGridPay.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            MainGridPay.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            MainGridPay.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            if (Device.Idiom == TargetIdiom.Tablet) MainGridPay.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            MainGridPay.Children.Add(PublicClassConvert.BankDesign(bankData));

            // Shows the selection area and relabels the button, so it now triggers payment.
            StkSelectPay.IsVisible = true;
            SelectBankPay.Text = "ชำระเงิน";
            Image1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new InsurancePaydayloanPlaymentDetail(), false);
                        FlagClick = true;
                    }
                })
            });
            Responsive();
        }
        /// <summary>
        /// Runs on every appearance. When offline only the internet popup is shown. Otherwise
        /// Refresh runs only when ShowNavigationLogin returns true.
        /// </summary>
        protected override async void OnAppearing()
        {
            eventTracker.SetScreenName("insurance_policy_detail_payment");
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await PopupExtension.PushPopup(new PopUpInternetPage());
            }
            else
            {
                var function = new FunctionLogin();
                if (function.ShowNavigationLogin(Navigation))
                {
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Called once from each constructor, so each entry handler is attached exactly once. Only
        /// tablets change sizes here; phones keep the XAML values.
        /// </summary>
        private void Responsive()
        {
            Entry1.TextChanged += Entry1_TextChanged;
            Entry2.TextChanged += Entry2_TextChanged;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                RowTitle.Height = 65;
                TitleID.Margin = new Thickness(40, 20, 40, 15);
                LbPolicyID.Margin = new Thickness(30, 5, 30, 5);
                Lb1.Margin = new Thickness(40, 30, 10, 30);
                Lb3.Margin = new Thickness(5, 10, 0, 20);
                Lb2.Margin = new Thickness(10, 10, 40, 20);
                Lb4.Margin = new Thickness(40, 0, 10, 15);
                Entry1.Margin = new Thickness(5, 15, 0, 0);
                Lb5.Margin = new Thickness(10, 15, 40, 15);
                Lb6.Margin = new Thickness(30, 30, 10, 5);
                Lb7.Margin = new Thickness(30, 0, 5, 5);
                Image1.Margin = new Thickness(0, 0, 10, 5);
                Image1.HeightRequest = 25;
                Image1.WidthRequest = 25;
                Lb8.Margin = new Thickness(10, 30, 0, 15);
                Lb9.Margin = new Thickness(10, 30, 40, 15);
                Lb10.Margin = new Thickness(40, 15, 10, 30);
                Entry2.Margin = new Thickness(5, 15, 0, 0);
                Lb11.Margin = new Thickness(10, 15, 40, 0);
                Lb15.Margin = new Thickness(40, -10, 10, -10);
                Lb12.Margin = new Thickness(30, 20, 10, 20);
                Lb16.Margin = new Thickness(0, 30, 5, 30);
                Lb17.Margin = new Thickness(0, 30, 40, 30);
                Lb13.Margin = new Thickness(0, 30, 5, 30);
                Lb14.Margin = new Thickness(0, 30, 40, 30);
                SelectBankPay.Margin = new Thickness(0, 20, 0, 20);
                BtClick.Height = 75;
            }
        }
        /// <summary>
        /// Rejects text that int.TryParse does not accept by restoring the previous text. Example:
        /// "12" typed to "12a" fails and resets to "12", and that reset raises this handler again
        /// with "12", which passes. An empty field also fails, so the last value comes back. "0"
        /// skips the check.
        /// </summary>
        void Entry1_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool temp = true;
            try
            {
                if (e.NewTextValue != "0")
                {
                    int i;
                    if (!int.TryParse(e.NewTextValue, out i))
                    {
                        Entry1.Text = e.OldTextValue;
                    }
                }
            }
            catch
            {
                Entry1.Text = "0";
            }
            if (temp) SumAllPay();
        }
        /// <summary>
        /// Same rule as Entry1_TextChanged, applied to the second amount.
        /// </summary>
        void Entry2_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool temp = true;
            try
            {
                if (e.NewTextValue != "0")
                {
                    int i;
                    if (!int.TryParse(e.NewTextValue, out i))
                    {
                        Entry2.Text = e.OldTextValue;
                    }
                }
            }
            catch
            {
                Entry2.Text = "0";
            }
            if (temp) SumAllPay();
        }
        /// <summary>
        /// "0" counts as no amount, and the two entries are added and formatted with group
        /// separators. Example: "1500" and "250" give 1750, shown as "1,750". If either text cannot
        /// be parsed, the catch shows "0".
        /// </summary>
        void SumAllPay()
        {
            try
            {
                if (Entry1.Text != "0" && Entry2.Text != "0")
                {
                    double sum;
                    sum = double.Parse(Entry1.Text) + double.Parse(Entry2.Text);
                    Lb13.Text = sum.ToString("#,##0.##");
                }
                else if (Entry1.Text == "0" && Entry2.Text != "0")
                {
                    double sum;
                    sum = double.Parse(Entry2.Text);
                    Lb13.Text = sum.ToString("#,##0.##");
                }
                else if (Entry1.Text != "0" && Entry2.Text == "0")
                {
                    double sum;
                    sum = double.Parse(Entry1.Text);
                    Lb13.Text = sum.ToString("#,##0.##");
                }
                else
                {
                    Lb13.Text = "0";
                }
            }
            catch
            {
                Lb13.Text = "0";
            }
        }
        /// <summary>
        /// Shows the loading popup, loads the policy's payments and fills the labels. Any
        /// exception, including First() on an empty Payments or OnlinePayments list, is shown as an
        /// alert.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Requested with type "L" and the bank model's PAY_OPTION, which is unset when no
                // bank data was passed in.
                var resposne = await publicClassApi.GetDataPayment(_PolicyId, "L", bankData.PAY_OPTION);
                var dataPayment = resposne.Payments.First();
                var dataOnlinePaymentFirst = resposne.OnlinePayments.First();
                var PolicyNo = dataPayment.POLICY;
                // Both entries start disabled, and each is enabled again only when a row of its
                // matching AMOUNT_TYPE is present.
                Entry1.IsEnabled = false;
                Entry2.IsEnabled = false;
                TitleID.Text = dataPayment.TITLE.IsNotNull() ? dataPayment.TITLE : "-";
                LbPolicyID.Text = dataPayment.POLICY.IsNotNull() ? "กรมธรรม์เลขที่ " + dataPayment.POLICY : "-";
                // One parameter per LNP or LNA row, carrying the policy number, page id and
                // COPS_ID; AMOUNT and SUM_AMOUNT are left empty here.
                var lst = new List<V_PAYMENT_PARAM>();
                foreach (var items in resposne.OnlinePayments)
                {
                    if (items.AMOUNT_TYPE == "LNP")
                    {
                        lst.Add(new V_PAYMENT_PARAM()
                        {
                            POLICY = PolicyNo,
                            POLICY_ID = _id.ToString(),
                            AMOUNT = "",
                            SUM_AMOUNT = "",
                            COPS_ID = items.COPS_ID.ToString(),
                            AMOUNT_TYPE = items.AMOUNT_TYPE
                        });
                        // The LNP amount fills Lb3, or "0" when AMOUNT is null.
                        Lb3.Text = items.AMOUNT.HasValue ? items.AMOUNT.ToString().StringToMoney() : "0";
                        Entry1.IsEnabled = true;
                    }
                    else if (items.AMOUNT_TYPE == "LNA")
                    {
                        lst.Add(new V_PAYMENT_PARAM()
                        {
                            POLICY = PolicyNo,
                            POLICY_ID = _id.ToString(),
                            AMOUNT = "",
                            SUM_AMOUNT = "",
                            COPS_ID = items.COPS_ID.ToString(),
                            AMOUNT_TYPE = items.AMOUNT_TYPE
                        });
                        // The LNA amount fills Lb8, or "0" when AMOUNT is null.
                        Lb8.Text = items.AMOUNT.HasValue ? items.AMOUNT.ToString().StringToMoney() : "0";
                        Entry2.IsEnabled = true;
                    }
                }
                // Reads both labels back with double.Parse, whose default style accepts group
                // separators, and shows their sum. A label that cannot be parsed throws into the
                // alert path.
                Lb16.Text = ((double.Parse(Lb3.Text) + double.Parse(Lb8.Text)).ToString()).StringToMoney();
                var YR = dataOnlinePaymentFirst.POL_YR.ToString();
                var LT = dataOnlinePaymentFirst.POL_LT.ToString();
                var payMode = dataPayment.P_MODE;
                var premium = dataPayment.T_PREMIUM.ToString();
                var summ = dataPayment.INFSUMM.ToString();
                // Plan, pay mode, premium, sum and credit-card flag, handed to the pay click
                // together with the parameter list.
                var Data = new PaymentOptionModel()
                {
                    planId = dataPayment.PLAN,
                    payMode = payMode,
                    premium = premium,
                    summ = summ,
                    CREDIT_CARD_FLG = dataPayment.CREDIT_CARD_FLG
                };

                // Removing before adding keeps exactly one handler, bound to this refresh's Data
                // and lst.
                SelectBankPay.Clicked -= _selectBankPayHandler;
                _selectBankPayHandler = (s, e) => SelectBankPay_Clicked(Data, lst);
                SelectBankPay.Clicked += _selectBankPayHandler;
            }
            catch (Exception ex)
            {
                // Shows the exception's own message in the alert.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs even after an error, so the loading popup is always removed.
                await PopupExtension.HideLoading();
            }
        }
    }
}
