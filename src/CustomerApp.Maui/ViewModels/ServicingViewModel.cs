/*
 * Backs the servicing screen for one vehicle. Prepare stores the vehicle id and the booking flag,
 * and it must run before InitialiseAsync, because PopulateData reads that id. PopulateData fetches
 * the vehicle purchase through the gateway service and copies its booking, servicing schedule,
 * service plan and history into observable properties for the view. Computed properties such as
 * the labels, IsServiceDistanceTriggered and ShowSeparator are re-announced through
 * NotifyPropertyChangedFor when the fields they read change. CurrentState goes from "Loading" to
 * "Success" after a load, and adding a service sets it back to "Loading" and reloads with refresh.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Extensions;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.BookingService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.NotificationService;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class ServicingViewModel : ViewModelBase, IViewModel<ServicePageData>
{
    private readonly INotificationService _notificationService;
    private readonly IBookingService _bookingService;
    private readonly IGatewayService _gatewayService;
    private readonly IAnalyticsService _analyticsService;

    /// <summary>
    /// Holds the first booking returned for the vehicle's registration, or null when there is none.
    /// </summary>
    private Booking _serviceBooking;
    /// <summary>
    /// Set by Prepare and combined with HasBooking at the end of PopulateData to decide
    /// BookServiceVisible.
    /// </summary>
    private bool _bookServiceEnabled;

    [ObservableProperty] private bool _bookServiceVisible = true;
    [ObservableProperty] private DateTime? _appointmentDate;
    [ObservableProperty] private ServiceType? _serviceType;
    [ObservableProperty] private string _branchId;
    [ObservableProperty] private string _branchName;
    [ObservableProperty] private string _branchPostcode;
    [ObservableProperty] private string _branchAddress;
    [ObservableProperty] private string _branchPhoneNumber;
    [ObservableProperty] private BookingStatus? _bookingStatus;

    private Guid _vehicleId;
    private Purchase _vehicle;

    [ObservableProperty] private VehicleDetails? _vehicleDetails;

    /// <summary>
    /// Setting RemainingMiles also raises change events for IsServiceDistanceTriggered and
    /// MilesLabel, since both read it.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsServiceDistanceTriggered), nameof(MilesLabel))] private int? _remainingMiles;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsServiceDistanceTriggered), nameof(IsServiceInPast), nameof(ShowSeparator), nameof(MonthLabel),
        nameof(ShowNotificationReminder))]
    private int? _remainingMonths;

    public bool HasHistory => ServiceHistory.Any();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasHistory))]
    private CarService[] _serviceHistory = Array.Empty<CarService>();

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsServiceDue), nameof(IsServiceSoon))]
    private ServiceStatus _serviceStatus;

    public bool IsServiceSoon => ServiceStatus == ServiceStatus.DueSoon;
    public bool IsServiceDue => ServiceStatus == ServiceStatus.OverDue;

    /// <summary>
    /// Lifted comparison: a null RemainingMiles gives false. For example, 0 miles left with a due
    /// date still in the future gives true.
    /// </summary>
    public bool IsServiceDistanceTriggered => RemainingMiles <= 0 && !IsServiceInPast;

    [ObservableProperty] private DateTime? _serviceDueDate;
    [ObservableProperty] private int? _serviceDueMiles;

    [ObservableProperty] private int? _serviceMileInterval;
    [ObservableProperty] private int? _serviceMonthInterval;

    [ObservableProperty] private string _servicePlanDescription;
    [ObservableProperty] private bool _hasServicePlan;

    /// <summary>
    /// A null ServiceDueDate gives false. The due date is compared against the current UTC time.
    /// </summary>
    public bool IsServiceInPast => ServiceDueDate <= DateTime.UtcNow;

    public string MonthLabel => RemainingMonths == 1 ? "month" : "months";
    public string MilesLabel => RemainingMiles == 1 ? "mile" : "miles";
    /// <summary>
    /// Queries the notification service on every read rather than caching, so it only updates in
    /// the view when a change event is raised for it.
    /// </summary>
    public bool ShowNotificationReminder => !_notificationService.AreNotificationPermissionsEnabled();
    public bool ShowSeparator => ShowNotificationReminder || IsServiceSoon;

    [ObservableProperty] private string _currentState = "Loading";
    [ObservableProperty] private bool _hasBooking;

    public ServicingViewModel(INavigationService navigationService, IGatewayService gatewayService, IPreferences preferences,
        INotificationService notificationService, IBookingService bookingService, IAnalyticsService analyticsService)
        : base(navigationService, preferences)
    {
        _notificationService = notificationService;
        _bookingService = bookingService;
        _gatewayService = gatewayService;
        Title = "Servicing";
        _analyticsService = analyticsService;
    }

    /// <summary>
    /// Only stores state; no data is loaded until InitialiseAsync runs.
    /// </summary>
    public void Prepare(ServicePageData servicingData)
    {
        _vehicleId = servicingData.VehicleId;
        _bookServiceEnabled = servicingData.BookServiceEnabled;
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        // Re-raised on each appearance so the reminder reflects permission changes made while
        // away, for example in the settings opened by UpdateNotificationPreferences.
        OnPropertyChanged(nameof(ShowNotificationReminder));
        _analyticsService.LogScreenView("Servicing");
    }

    public override async Task InitialiseAsync()
    {
        await PopulateData().ConfigureAwait(false);
    }

    /// <summary>
    /// refresh is passed through to the gateway. A null vehicle returns early, so CurrentState
    /// keeps its current value, which is "Loading" on the first load.
    /// </summary>
    private async Task PopulateData(bool refresh = false)
    {
        var vehicle = await _gatewayService.GetVehiclePurchase(_vehicleId, refresh: refresh).ConfigureAwait(false);
        if (vehicle == null)
        {
            return;
        }

        Booking? serviceBooking = _gatewayService
            .GetServiceBookings(vehicle.DisplayRegistration)
            .FirstOrDefault();

        _vehicle = vehicle;
        _serviceBooking = serviceBooking;
        
        // Booking fields and HasBooking are only assigned here, never cleared, so values from an
        // earlier load remain when a reload finds no shown booking.
        if (_serviceBooking != null && _serviceBooking.ShowBooking)
        {
            BranchId = _serviceBooking.DmsBranchId;
            BranchName = _serviceBooking.BranchName;
            ServiceType = _serviceBooking.ServiceType;
            AppointmentDate = _serviceBooking.AppointmentDateTime;
            BookingStatus = _serviceBooking.Status;
            HasBooking = true;
        }

        VehicleDetails = new VehicleDetails(_vehicle);

        if (_vehicle?.Servicing != null)
        {
            ServiceStatus = _vehicle.Servicing.ServiceStatus;
            ServiceDueDate = _vehicle?.Servicing.DueDate;
            ServiceDueMiles = _vehicle?.Servicing.DueMileage;
            ServiceMileInterval = _vehicle?.Servicing.ServiceMilesInterval;
            ServiceMonthInterval = _vehicle?.Servicing.ServiceInterval;

            // A missing allowance counts as 0. With 3, the text reads "You purchased 3 services as
            // part of your 3 year service plan." With 1 it says "service". With 0, HasServicePlan
            // is false but the text is still set.
            int allocation = _vehicle?.Servicing.ServicePlanTotalAllowance ?? 0;
            HasServicePlan = allocation > 0;
            string services = allocation > 1 ? "services" : "service";
            ServicePlanDescription = $"You purchased {allocation} {services} as part of your {allocation} year service plan.";

            var milesLeft = (int?)_vehicle?.Servicing.ServiceDueInMiles;
            var monthsLeft = _vehicle?.Servicing.ServiceDueInMonths;

            // Negative counts clamp to 0, so -250 miles becomes 0. A null stays null, because null
            // < 0 is false.
            RemainingMiles = milesLeft < 0 ? 0 : milesLeft;
            RemainingMonths = monthsLeft < 0 ? 0 : monthsLeft;
        }

        if (_vehicle?.Servicing?.UserServiceEntries != null)
        {
            // Ordered newest first. Entries with no DateServiced sort last and get
            // default(DateTime) as their date.
            ServiceHistory = _vehicle.Servicing.UserServiceEntries
                .OrderByDescending(e => e.DateServiced)
                .Select(e => new CarService
                {
                    ServiceDate = e.DateServiced.GetValueOrDefault(),
                    IsSelneVoService = IsSelneVoService(e)
                }).ToArray();
        }
        
        // The book button shows only when booking was enabled in Prepare and no shown booking was
        // loaded.
        BookServiceVisible = _bookServiceEnabled && !HasBooking;
        
        CurrentState = "Success";
    }

    /// <summary>
    /// True when Source contains either enum value's description, ignoring case. Blank or null
    /// sources give false.
    /// </summary>
    private bool IsSelneVoService(UserServiceEntry e)
    {
        return !string.IsNullOrWhiteSpace(e.Source) &&
               (e.Source.Contains(VehicleServiceHistorySource.AfterSales.GetDescription(), StringComparison.OrdinalIgnoreCase) ||
                e.Source.Contains(VehicleServiceHistorySource.BookingPrompt.GetDescription(), StringComparison.OrdinalIgnoreCase));
    }

    [RelayCommand]
    private void UpdateNotificationPreferences()
    {
        // Opens the app's page in device settings, where notification permission can be changed.
        AppInfo.ShowSettingsUI();
    }

    [RelayCommand]
    private async Task AddServiceAsync()
    {
        // Reads the vehicle id from the purchase loaded by PopulateData and starts the new entry
        // at the current UTC date.
        var addAService = new AddAService
        {
            VehicleId = _vehicle.VehicleId,
            ServiceDate = DateTime.UtcNow,
            ServiceType = AddServiceType.AddService
        };

        // The add-service page returns a bool result, and true means an entry was saved.
        var serviceAdded = await NavigationService.NavigateToAsync<AddAServiceViewModel, AddAService, bool>(addAService);

        if (serviceAdded)
        {
            CurrentState = "Loading";

            // The reload and the snackbar run concurrently. The reload uses refresh so the gateway
            // fetches the new history entry.
            await Task.WhenAll(PopulateData(refresh: true), NavigationService.ShowSnackbar("Service added to history")).ConfigureAwait(false);
        }
    }

    [RelayCommand]
    async Task BookServiceAsync()
    {
        // Does nothing until PopulateData has loaded a vehicle.
        if (_vehicle != null)
        {
            await _bookingService.BookAService(_vehicle).ConfigureAwait(false);
        }
    }

    [RelayCommand]
    async Task ShowBranchDetails()
    {
        // BranchId is only assigned from a booking with ShowBooking set, so without one this
        // command does nothing.
        if (BranchId != null)
        {
            await NavigationService.NavigateToAsync<BranchesViewModel, string>(BranchId);
        }
    }
}
