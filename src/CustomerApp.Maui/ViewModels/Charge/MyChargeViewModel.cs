/*
 * Drives the charging screen: initialising loads the tariff, refreshes charge locations and loads
 * bookings at the same time, then creates the map card. Loaded bookings go first to the
 * today's-charge card, and the upcoming-bookings card then leaves out whichever booking that card
 * selected, so the two card setups must run in that order. Bookings reload on pull-to-refresh, on
 * a RefreshChargeDataMessage, or when connectivity returns to internet access. The connectivity
 * handler is attached only while the view is visible, and CurrentState becomes "Success" after a
 * completed booking load.
 */
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.DateTimeProvider;
using CustomerApp.Messages;
using CustomerApp.Models.Charge;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.LocationService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SupportService;
using Microsoft.Maui.Networking;

namespace CustomerApp.ViewModels.Charge;

public partial class MyChargeViewModel : ViewModelBase, IRecipient<RefreshChargeDataMessage>
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IPreferences _preferences;
    private readonly IChargeService _chargeService;
    private readonly ILocationService _locationService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly ISupportService _supportService;
    private readonly IConnectivity _connectivity;
    private readonly IMessenger _messenger;
    
    /// <summary>
    /// Re-entry guard for the book-charge command, so a second tap while the modal is open does
    /// nothing.
    /// </summary>
    private bool _isExecuting;

    [ObservableProperty] private bool _hasConnection;

    [ObservableProperty] private ChargeMapCardViewModel? _chargeMapCardViewModel;
    
    [ObservableProperty] private TodaysChargeCardViewModel? _todaysChargeCardViewModel;

    [ObservableProperty] private ChargeBookingsCardViewModel? _chargeBookingsCardViewModel;

    [ObservableProperty] private decimal? _chargeRate;

    [ObservableProperty] private string _currentState = "Loading";
    
    /// <summary>
    /// Latest loaded bookings, shared by both card setup steps; it starts empty, so filtering
    /// before the first load finds nothing.
    /// </summary>
    private ChargeBooking[] _bookings = Array.Empty<ChargeBooking>();
    
    public MyChargeViewModel(
        INavigationService navigationService, 
        IPreferences preferences, 
        IAnalyticsService analyticsService,
        IMessenger messenger, 
        IConnectivity connectivity,
        IChargeService chargeService,
        ILocationService locationService,
        IDateTimeProvider dateTimeProvider,
        ISupportService supportService)
        : base(navigationService, preferences)
    {
        _preferences = preferences;
        _analyticsService = analyticsService;
        _chargeService = chargeService;
        _chargeService = chargeService;
        _locationService = locationService;
        _dateTimeProvider = dateTimeProvider;
        _supportService = supportService;
        _connectivity = connectivity;
        _messenger = messenger;
        // Registration makes Receive run for every RefreshChargeDataMessage sent through this
        // messenger.
        _messenger.Register<RefreshChargeDataMessage>(this);
        ShowNotificationIcon = false;
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();

        // The three loads run concurrently; initialising finishes only when all of them have
        // finished, and a failure in any one faults the awaited task.
        await Task.WhenAll(SetupTariff(), _chargeService.RefreshChargeLocationsData(CancellationToken.None), SetupChargeData());

        // The null-coalescing assignment keeps an existing map card when initialising runs again.
        ChargeMapCardViewModel ??= new ChargeMapCardViewModel(NavigationService, BasePreferences, _chargeService, _locationService);
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();

        // The current state is read here because ConnectivityChanged only fires on later changes.
        HasConnection = _connectivity.NetworkAccess == NetworkAccess.Internet;

        // Paired with the unsubscribe in ViewDisappeared, so repeated appearances do not attach
        // the handler more than once.
        _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

        _analyticsService.LogScreenView("MyCharge");
    }
    
    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
 
        _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

        // Stops the today's card timer while the screen is hidden.
        TodaysChargeCardViewModel?.DisconnectTimer();
    }

    public void Receive(RefreshChargeDataMessage message)
    {
        // Receive cannot await, so the reload is started and its task discarded.
        _ = SetupChargeData();
    }

    private void Connectivity_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        HasConnection = e.NetworkAccess == NetworkAccess.Internet;

        // Only regaining internet access triggers a reload; losing it just updates HasConnection.
        if (HasConnection)
        {
            _ = SetupChargeData();
        }
    }

    private async Task SetupTariff()
    {
        var tariff = await _chargeService.GetChargeTariff();
        // A null tariff leaves ChargeRate null.
        ChargeRate = tariff?.PricePerkWh;
    }
    
    private async Task SetupChargeData()
    {
        _bookings = await _chargeService.GetChargeBookings(true);

        // Today's card must be set up first, because the bookings card reads its
        // SelectedChargeBookingId to exclude that booking.
        await SetupTodaysCard();
        
        SetupBookingsCard();
        
        CurrentState = "Success";
    }
    
    [RelayCommand]
    private async Task PullToRefresh()
    {
        // IsBusy stays true for the whole reload, which lets the refresh indicator show until the
        // data is in.
        IsBusy = true;

        await SetupChargeData();
        
        IsBusy = false;
    }

    private async Task SetupTodaysCard()
    {
        TodaysChargeCardViewModel ??= new TodaysChargeCardViewModel(NavigationService, _messenger, _preferences, _analyticsService, _chargeService,
            _dateTimeProvider, _supportService);

        await TodaysChargeCardViewModel.SetupBookings(_bookings);
    }

    private void SetupBookingsCard()
    {
        ChargeBookingsCardViewModel ??= new ChargeBookingsCardViewModel(NavigationService, _preferences);

        // When today's card has no selected booking, this is null and no booking is excluded by
        // id.
        var todaysBookingId = TodaysChargeCardViewModel?.SelectedChargeBookingId;

        // Keeps future bookings other than today's: with A selected today, B starting tomorrow and
        // C yesterday, only B remains. The start times are compared with the device's local clock.
        var filteredBookings = _bookings
            .Where(b => b.BookingId != todaysBookingId && b.AppointmentStartDateTime > DateTime.Now).ToArray();

        // With nothing left after filtering, the card is hidden and its bookings are not updated.
        if (filteredBookings.Length <= 0)
        {
            ChargeBookingsCardViewModel.ShowCard = false;
            return;
        }
        
        ChargeBookingsCardViewModel.SetupBookings(filteredBookings);
    }

    [RelayCommand]
    private async Task NavigateToBookChargeSession()
    {
        if(_isExecuting) return;

        // When offline, a connection-error popup is shown instead and the flag is never set.
        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }
        
        _isExecuting = true;
        
        var parameters = new BookChargeParameters();
        
        // The await lasts until the modal returns, so the guard stays set for as long as the
        // booking flow is open.
        await NavigationService.NavigateToModalAsync<BookChargeViewModel, BookChargeParameters>(parameters);
        
        _isExecuting = false;
    }
    
    [RelayCommand]
    private async Task NavigateToChargeHistory()
    {
        await NavigationService.NavigateToAsync<ChargeHistoryViewModel>();
    }

    [RelayCommand]
    private async Task NavigateToChargeGuide()
    {
        await NavigationService.OpenInternalBrowser("https://www.selnevo.com");
    }
}
