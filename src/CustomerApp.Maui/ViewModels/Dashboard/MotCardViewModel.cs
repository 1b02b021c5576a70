/*
 * Drives the MOT dashboard card through a string State, which starts at Loading. SetupMot first
 * checks the gateway's MOT bookings for the car's display registration. A booking that can be
 * shown fills the card at once; otherwise an MOT lookup runs in the background and later sets the
 * due date and months remaining, or an error. Tapping the card opens either an error popup or the
 * MOT history page, depending on that state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Dashboard;

public sealed partial class MotCardViewModel : BaseCardViewModel
{
    private readonly INavigationService _navigationService;
    private readonly IConfigService _configService;
    private readonly IGatewayService _gatewayService;
    private TaskNotifier? _requestTask;

    private Guid _vehicleId;

    [ObservableProperty]
    private DateTime _motDueDate;

    [ObservableProperty]
    private int _motMonthsRemaining;

    /// <summary>
    /// Setting the booking also raises change notices for Status, AppointmentDateTime and
    /// BranchName, since those properties read through it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Status))]
    [NotifyPropertyChangedFor(nameof(AppointmentDateTime))]
    [NotifyPropertyChangedFor(nameof(BranchName))]
    private Booking? _motBooking;

    [ObservableProperty]
    private bool _isMotOverDue;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _state;

    [ObservableProperty]
    private string _icon = "chevron_right_lightgrey.png";

    public MotCardViewModel(INavigationService navigationService, IGatewayService gatewayService, IConfigService configService)
    {
        _navigationService = navigationService;
        _configService = configService;
        _gatewayService = gatewayService;
    }

    public string? Status => MotBooking?.Status.ToString();

    public string? BranchName => MotBooking?.BranchName;

    public DateTime? AppointmentDateTime => MotBooking?.AppointmentDateTime;

    public Task? RequestTask
    {
        get => _requestTask;
        // Raises PropertyChanged on assignment and again once the task completes, so bindings can
        // react when the background load ends.
        set => SetPropertyAndNotifyOnCompletion(ref _requestTask, value);
    }

    public void SetupMot(Purchase car, CancellationToken cancellationToken)
    {
        _vehicleId = car.VehicleId;
        SetState(MotStatus.Loading);

        // Only the first booking returned is considered. A booking with ShowBooking false is
        // treated like no booking and falls through to the MOT lookup.
        var motBooking = _gatewayService.GetMotBookings(car.DisplayRegistration).FirstOrDefault();

        if (motBooking is not null && motBooking.ShowBooking)
        {
            MotBooking = motBooking;
            SetState(MotStatus.Booked);
        }
        else
        {
            // The load is not awaited here; storing it in RequestTask keeps the running task
            // observable.
            RequestTask = LoadMotDataAsync(car, cancellationToken);
        }
    }

    [RelayCommand]
    public async Task NavigateToMotHistoryAsync()
    {
        // Compares with the string that SetState writes for MotStatus.Error, so the two must stay
        // in step.
        if (State == "Error")
        {
            await _navigationService.NavigateToPopupAsync<MotErrorPopupViewModel, Guid>(_vehicleId);
            return;
        }

        var bookServiceEnabled = await _configService.GetBoolAsync("book_service_enabled");
        var page = new MotPageData(_vehicleId, bookServiceEnabled);

        await _navigationService.NavigateToAsync<MotHistoryViewModel, MotPageData>(page);
    }

    private async Task LoadMotDataAsync(Purchase car, CancellationToken cancellationToken)
    {
        // A private plate, when present, is the one sent for the lookup and the one shown in any
        // error message.
        var regNumber = car.HasPrivateRegistration ? car.PrivateRegistration : car.Registration;
        var motData = await _gatewayService.GetMot(regNumber, false, cancellationToken);

        if (motData is not null)
        {
            SetState(motData.MotStatus);
            MotDueDate = motData.MotTestDueDate;
            MotMonthsRemaining = motData.MotMonthsRemaining;
        }
        else
        {
            SetState(MotStatus.Error);
            ErrorMessage = $"No data found for {VehicleRegistrationHelper.FormatRegistration(regNumber)}";
        }
    }

    private void SetState(MotStatus motStatus)
    {
        Icon = motStatus == MotStatus.Error ? "hazard_icon_orange.png" : "chevron_right_lightgrey.png";

        // NotDue and DueSoon share the Gauge layout. An enum value with no case leaves State as it
        // was, while Icon above is still reset.
        switch (motStatus)
        {
            case MotStatus.NotDue:
            case MotStatus.DueSoon:
                State = "Gauge";
                break;
            case MotStatus.OverDue:
                State = "Overdue";
                break;
            case MotStatus.Booked:
                State = "Booked";
                break;
            case MotStatus.LongNotDue:
                State = "LongNotDue";
                break;
            case MotStatus.Error:
                State = "Error";
                break;
            case MotStatus.Loading:
                State = "Loading";
                break;
        }
    }
}
