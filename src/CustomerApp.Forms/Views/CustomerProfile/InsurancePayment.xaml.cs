/*
 * Shows the payment screen for one insurance policy, identified by an integer id. One constructor
 * takes only the id and keeps an empty BankModel. The other takes a bank record, lays out a bank
 * card in MainGridPay, and shows or hides the ATU premium row based on that record's PAY_ATU
 * value. Both constructors wire tap handlers that open InsurancePaymentUNLDetail with a code of
 * RP, RTU or ATU, and FlagClick guards these handlers so a second tap during navigation is
 * ignored. Each time the page appears, it checks connectivity and login, then calls Refresh with
 * the stored id.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CustomerApp.PublicClass;
using CustomerApp.Model;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.Utilitys;
using CustomerApp.Controls;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsurancePayment : ContentPage
    {
        /// <summary>
        /// Policy id passed to either constructor; OnAppearing hands it to Refresh on every
        /// appearance.
        /// </summary>
        int _id;
        /// <summary>
        /// Same id widened to long; Convert.ToInt64 of an int cannot overflow, so 42 becomes 42L.
        /// </summary>
        long _PolicyId;

        IEventTracker eventTracker;
        /// <summary>
        /// Starts as an empty BankModel; only the two-argument constructor replaces it with the
        /// passed record.
        /// </summary>
        BankModel bankData = new BankModel();

        /// <summary>
        /// Marks which constructor built the page: 0 for the id-only one, 1 for the one given bank
        /// data.
        /// </summary>
        int _Ty = 0;
        string paytype = "";
        long PREMDISCOUNT = 0;
        long DISCOUNT = 0;
        decimal RATEDISCOUNT = 0m;

        bool payATU = false;
        string AMOUNT_TYPE = string.Empty;
        double sumAmount = 0;
        CustomerApp.Model.UL_Premium_FLG UlFlg = null;
        string PAY_ATU = string.Empty;

        bool Check10PH = false;
        bool Check10PH_FLG = false;
        string GuidToken = string.Empty;

        public InsurancePayment(int id)
        {
            InitializeComponent();

            _Ty = 0;

            // Keeps page content inside the iOS safe area so it is not drawn under the notch or
            // home indicator.
            this.On<iOS>().SetUseSafeArea(true);
            // Builds the responsive main menu for this page and stores the returned model back in
            // TabMenuModel.
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsurancePayment", this, true, false, false);

            eventTracker = DependencyService.Get<IEventTracker>();

            TapGestureRecognizer tapLabelDetail = new TapGestureRecognizer();
            // The lambda captures the constructor's id, so the detail tap always uses the id this
            // page was opened with.
            tapLabelDetail.Tapped += (s, e) => DetailSelect_Clicked(id);
            LabelDetail.GestureRecognizers.Add(tapLabelDetail);

            _id = id;
            _PolicyId = Convert.ToInt64(id);

            Image1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Checks and clears FlagClick before awaiting the push, then restores it, so
                    // repeated taps while the detail page loads do not push duplicate pages.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new InsurancePaymentUNLDetail("RP"), false);
                        FlagClick = true;
                    }
                })
            });
            Image2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new InsurancePaymentUNLDetail("RTU"), false);
                        FlagClick = true;
                    }
                })
            });
            Image3.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new InsurancePaymentUNLDetail("ATU"), false);
                        FlagClick = true;
                    }
                })
            });

            // Starts the checkbox unset, with a Thai caption as its description.
            CheckRole.ItemValue = new ItemFavorite() { FLAG = false, DESCRIPTION = "มีความประสงค์ขอเปลี่ยนแปลงสัดส่วนการลงทุน" };
            CheckRole.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // Reads the checkbox's current FLAG and swaps the SelectBankPay caption
                        // between two Thai labels to match it.
                        ItemFavorite ValCh = CheckRole.ItemValue as ItemFavorite;
                        if (ValCh.FLAG)
                        {
                            SelectBankPay.Text = "จัดสรรการลงทุน";
                        }
                        else
                        {
                            SelectBankPay.Text = "เลือกช่องทางการชำระเงิน";
                        }
                        FlagClick = true;
                    }
                })
            });

            CheckRole2.ItemValue = new ItemFavorite() { FLAG = false, DESCRIPTION = "รับทราบเงื่อนไขการขอกลับมาชำระเบี้ยประกันภัยหลังจากการหยุดพักชำระเบี้ยประกันภัย (สำหรับกรมธรรม์แบบชำระเบี้ยประกันภัยรายงวดเท่านั้น กรณีชำระเบี้ยประกันภัยรายเดือน ต้องชำระ 3 งวด ยกเว้นเบี้ยประกันภัยเพิ่มพิเศษ ที่ไม่ได้ชำระเป็นประจำพร้อมเบี้ยประกันภัยหลัก (ถ้ามี))" };
            CheckRole2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        FlagClick = true;
                    }
                })
            });

            StkPH.IsVisible = false;

            // Format "N" gives 32 hex digits with no hyphens; only this constructor creates the
            // token.
            GuidToken = System.Guid.NewGuid().ToString("N");
            Responsive();
        }
        public InsurancePayment(object data, int id)
        {
            InitializeComponent();

            _Ty = 1;

            this.On<iOS>().SetUseSafeArea(true);
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsurancePayment", this, true, false, false);

            eventTracker = DependencyService.Get<IEventTracker>();

            TapGestureRecognizer tapLabelDetail = new TapGestureRecognizer();
            tapLabelDetail.Tapped += (s, e) => DetailSelect_Clicked(id);
            LabelDetail.GestureRecognizers.Add(tapLabelDetail);

            TapGestureRecognizer tapLabelPayment = new TapGestureRecognizer();
            // Only the bank-data constructor wires the payment tab label; the id-only page leaves
            // it without a tap handler.
            tapLabelPayment.Tapped += (s, e) => PaymentTabSelect_Clicked();
            LabelPayment.GestureRecognizers.Add(tapLabelPayment);

            _id = id;
            _PolicyId = Convert.ToInt64(id);

            // Expects a BankModel: the grid layout and premium checks below read bankData
            // directly.
            bankData = data as BankModel;

            // Empties the grid's children and definitions before rebuilding, so only the bank card
            // added below remains.
            MainGridPay.Children?.Clear();
            MainGridPay.ColumnDefinitions.Clear();
            MainGridPay.RowDefinitions.Clear();
            MainGridPay.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainGridPay.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainGridPay.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Tablets get a third star column, so the bank card in column 0 takes a third of the
            // width instead of half.
            if (Device.Idiom == TargetIdiom.Tablet)
                MainGridPay.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Children.Add with no position places the card in row 0, column 0.
            MainGridPay.Children.Add(PublicClassConvert.BankDesign(bankData, 0));
            StkSelectPay.IsVisible = true;

            SelectBankPay.Text = "ชำระเงิน";

            // Entry1 only displays the ATU amount; the user cannot edit it.
            Entry1.IsEnabled = false;
            // The ATU row shows only when UL_Premium exists and PAY_ATU is neither empty nor "0".
            // For example, "1500" fills Entry1 and shows the row, while "0" hides the label, image
            // and grid.
            if (bankData.UL_Premium != null && !string.IsNullOrEmpty(bankData.UL_Premium.PAY_ATU) && bankData.UL_Premium.PAY_ATU != "0")
            {
                Entry1.Text = bankData.UL_Premium.PAY_ATU;
                // Keeps the ATU amount in a field as well as in Entry1, so later code can read it
                // without going through the control.
                PAY_ATU = bankData.UL_Premium.PAY_ATU;
                SL_ATU.IsVisible = true;
                GD_ATU.IsVisible = true;
            }
            else
            {
                SL_ATU.IsVisible = false;
                Lb5.IsVisible = false;
                Image3.IsVisible = false;
                GD_ATU.IsVisible = false;
            }

            Image1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new InsurancePaymentUNLDetail("RP"), false);
                        FlagClick = true;
                    }
                })
            });
            Image2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new InsurancePaymentUNLDetail("RTU"), false);
                        FlagClick = true;
                    }
                })
            });
            Image3.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new InsurancePaymentUNLDetail("ATU"), false);
                        FlagClick = true;
                    }
                })
            });

            // The bank-data page hides the fund-switch section; the id-only constructor leaves its
            // visibility as set in XAML.
            StkFundSW.IsVisible = false;

            StkPH.IsVisible = false;

            Responsive();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Logs the screen name on every appearance, including returns from pushed detail
            // pages.
            eventTracker.SetScreenName("insurance_policy_detail_payment", null);

            // When offline, shows the no-internet popup and skips the refresh.
            if (!CustomerApp.PublicClass.publicClassApi.CheckConnect())
            {
                await PopupNavigation.Instance.PushAsync(new PopUpInternetPage());
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                // Refresh runs only when ShowNavigationLogin returns true; otherwise the page
                // keeps its earlier content.
                if (function.ShowNavigationLogin(Navigation) == true)
                {
                    Refresh(_id);
                }
            }
        }
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
