/*
 * Shows the finance details of one vehicle purchase. Prepare stores the vehicle id and must run
 * before InitialiseAsync, because the load reads that id. SetupFinanceData fetches the purchase
 * through the gateway service and copies its finance figures into observable properties. It can
 * stop at several points, so properties later in the method may stay unset. The commands open
 * popups or pages. After a successful settlement the view model messages the dashboard and goes
 * back. After a successful mileage update it reloads the data with forceRefresh set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Converters;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace CustomerApp.ViewModels
{
    public partial class MyFinanceViewModel : ViewModelBase, IViewModel<Guid>
    {
        private readonly IGatewayService _gatewayService;
        private readonly IMessenger _messenger;
        private readonly IAnalyticsService _analyticsService;

        private Guid _vehicleId;
        /// <summary>
        /// Holds the last fetched purchase. SettleFinance and UpdateMileage do nothing while it is
        /// null.
        /// </summary>
        private Purchase _vehicle;

        [ObservableProperty]
        private VehicleDetails? _vehicleDetails;

        [ObservableProperty]
        private string _description;

        [ObservableProperty]
        private bool _financeComplete;

        [ObservableProperty]
        private bool _showNextPayment;

        [ObservableProperty]
        private DateTime? _dateFinanceComplete;

        [ObservableProperty]
        private int _monthsLeftOnFinance;

        [ObservableProperty]
        private int _totalFinanceMonths;

        [ObservableProperty]
        private int _currentMonth;

        [ObservableProperty]
        private double? _mileageDone;

        [ObservableProperty]
        private double? _monthlyPayment;

        [ObservableProperty]
        private double _deposit;

        [ObservableProperty]
        private double? _fixedInterestRate;

        [ObservableProperty]
        private double? _cashPrice;

        [ObservableProperty]
        private double? _dealPrice;

        [ObservableProperty]
        private double? _creditAmount;

        [ObservableProperty]
        private double? _completionFee;

        [ObservableProperty]
        private double? _totalAmount;

        [ObservableProperty]
        private double? _apr;

        [ObservableProperty]
        private double? _initialMileage;

        [ObservableProperty]
        private double? _contractMileage;

        [ObservableProperty]
        private double? _reportedMileage;

        [ObservableProperty]
        private DateTime? _reportedMileageDate;

        [ObservableProperty]
        private double _mileageProgress;

        [ObservableProperty]
        private double? _futureValue;

        [ObservableProperty]
        private double? _annualMileage;

        [ObservableProperty]
        private double? _excessMileageCharge;

        [ObservableProperty]
        private DateTime? _paymentDueDate;

        [ObservableProperty]
        private string _provider;

        /// <summary>
        /// Changing this also raises a change notification for IsLease, which is derived from it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsLease))]
        private bool _isHirePurchase;

        /// <summary>
        /// Becomes "Success" only once both a purchase and its finance data have been loaded.
        /// </summary>
        [ObservableProperty]
        private string _currentState = "Loading";

        public MyFinanceViewModel(
            INavigationService navigationService,
            IPreferences preferences,
            IGatewayService gatewayService,
            IMessenger messenger,
            IAnalyticsService analyticsService)
            : base(navigationService, preferences)
        {
            _gatewayService = gatewayService;
            _messenger = messenger;
            _analyticsService = analyticsService;

            Title = "My Finance";
        }

        public bool IsLease => !IsHirePurchase;

        public IEnumerable<string> HirePurchaseInfo => new string[]
        {
            "You will own the car at the end of your term",
            "No mileage restriction",
            "You can still change your car at any time within the term, if you’d like"
        };

        public IEnumerable<string> LeaseInfo => new string[]
        {
            "Flexible options to change your car every 3 or 4 years",
            "Use the app to keep your contract mileage updated",
            "Keep an eye on the app in the future for your upgrade options"
        };

        public void Prepare(Guid vehicleId)
        {
            _vehicleId = vehicleId;
        }

        public override async Task InitialiseAsync()
        {
            await SetupFinanceData();
        }
        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Logged on every appearance, after the base class has handled the event.
            _analyticsService.LogScreenView("Finance");
        }

        private async Task SetupFinanceData(bool forceRefresh = false)
        {
            // Reset on every load, including refreshes. If the purchase or its finance is null,
            // the method returns early and the state stays "Loading".
            CurrentState = "Loading";

            _vehicle = await _gatewayService.GetVehiclePurchase(_vehicleId, forceRefresh);
            if (_vehicle == null)
            {
                return;
            }

            var finance = _vehicle.Finance;
            if (finance == null)
            {
                return;
            }

            // Set as soon as finance data exists, so the screen can succeed even when the early
            // returns below leave some fields unset.
            CurrentState = "Success";

            VehicleDetails = new VehicleDetails(_vehicle);

            // Only the exact type "HP" counts as hire purchase. Any other value is shown as a
            // lease.
            IsHirePurchase = finance.Type == "HP";

            FinanceComplete = finance.FinanceComplete;
            DateFinanceComplete = finance.DateFinanceComplete;
            TotalFinanceMonths = finance.Term;
            // The converted term text is followed by the finance type. A non-breaking space keeps
            // the type and "contract" on the same line.
            Description = $"{DateSpanConverter.Instance.Convert(TotalFinanceMonths, typeof(string), string.Empty, CultureInfo.CurrentCulture)} {finance.Type}\u00A0contract";

            // A negative current month skips all remaining figures. On a refresh, those properties
            // keep their values from the earlier load.
            if (finance.CurrentFinanceMonth < 0)
            {
                return;
            }

            CurrentMonth = finance.CurrentFinanceMonth;
            // For example, a term of 36 with current month 10 leaves 26. With current month 40 the
            // result is -4, which is clamped to 0 and hides the next payment.
            var numMonths = finance.Term - finance.CurrentFinanceMonth;
            MonthsLeftOnFinance = numMonths < 0 ? 0 : numMonths;
            ShowNextPayment = MonthsLeftOnFinance > 0;
            MonthlyPayment = finance.MonthlyPayment;
            PaymentDueDate = finance.NextPayment;
            Deposit = finance.Deposit;
            FixedInterestRate = finance.InterestRate;
            CashPrice = finance.Price?.Cash;
            DealPrice = finance.Price?.Deal;
            CreditAmount = finance.CreditAmount;
            CompletionFee = finance.CompletionFee;
            TotalAmount = finance.TotalPayable;
            Apr = finance.Apr;
            Provider = finance.Provider;

            // Hire purchase stops here, so the mileage and future value properties are filled only
            // for leases.
            if (IsHirePurchase)
            {
                return;
            }

            ReportedMileage = _vehicle.ReportedMileage;
            ReportedMileageDate = _vehicle.ReportedMileageDate;
            FutureValue = finance.FutureValue;

            // Without mileage data, the reported mileage and future value are still set but
            // progress is not.
            if (finance.Mileage == null)
            {
                return;
            }

            InitialMileage = _vehicle.InitialMileage;
            ContractMileage = finance.Mileage.Contract;
            AnnualMileage = finance.Mileage.Annual;
            ExcessMileageCharge = finance.Mileage.ExcessPerMile;
            // Nullable subtraction gives null if either mileage is missing, and the method then
            // returns before computing progress.
            MileageDone = (ReportedMileage - InitialMileage);
            if (MileageDone == null)
            {
                return;
            }

            // A fraction of contract mileage used. For example, 12000 miles done of 30000 gives
            // 0.4. A null contract mileage divides by 1 instead.
            MileageProgress = (MileageDone.GetValueOrDefault() / ContractMileage.GetValueOrDefault(1));
        }

        [RelayCommand]
        public async Task ShowNextPaymentInfo()
        {
            await NavigationService.NavigateToPopupAsync<EstimatedNextPaymentViewModel>();
        }

        [RelayCommand]
        public async Task SettleFinance()
        {
            // The popup receives the purchase and returns a bool. Only a true result refreshes the
            // dashboard and pops this page.
            if (_vehicle != null
                && await NavigationService.NavigateToPopupAsync<SettleFinanceViewModel, Purchase, bool>(_vehicle))
            {
                _messenger.Send(new UpdateDashboardMessage(true));
                await NavigationService.PopAsync();
            }
        }

        [RelayCommand]
        public async Task UpdateMileage()
        {
            // Navigation returns true when the mileage was updated, and only then is the data
            // reloaded with forceRefresh passed to the gateway.
            if (_vehicle != null
                && await NavigationService.NavigateToAsync<UpdateMileageViewModel, Guid, bool>(_vehicle.VehicleId))
            {
                await SetupFinanceData(true);
            }
        }

        [RelayCommand]
        public async Task ShowSalesAgreement()
        {
            // Uses the stored id rather than the loaded purchase, so this command works even if
            // loading failed.
            await NavigationService.NavigateToAsync<SalesAgreementViewModel, Guid>(_vehicleId);
        }
    }
}
