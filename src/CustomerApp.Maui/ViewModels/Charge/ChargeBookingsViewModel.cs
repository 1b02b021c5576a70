/*
 * Shows the user's booked charge sessions, loading them from the charge service on initialisation,
 * on pull-to-refresh, and whenever a RefreshChargeDataMessage arrives through the messenger
 * registered in the constructor. Bookings and NoBookings are recomputed together on every refresh.
 * Editing a booking first checks connectivity and a 30-minute cutoff before opening the booking
 * modal, and a flag ignores further edit requests while that modal is awaited.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Messages;
using CustomerApp.Models.Charge;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class ChargeBookingsViewModel : ViewModelBase, IRecipient<RefreshChargeDataMessage>
{
    private readonly IChargeService _chargeService;
    private readonly IAnalyticsService _analyticsService;
    public ChargeBookingsViewModel(
        INavigationService navigationService,
        IPreferences preferences,
        IMessenger messenger,
        IChargeService chargeService,
        IAnalyticsService analyticsService
        ) : base(navigationService, preferences)
    {
        _chargeService = chargeService;
        _analyticsService = analyticsService;
        Title = "My booked sessions";
        ShowNotificationIcon = false;
        // IsBusy starts true so the view shows loading until InitialiseAsync finishes its first
        // refresh and clears it.
        IsBusy = true;
        
        // Registering here means Receive can run before InitialiseAsync, and each refresh simply
        // overwrites Bookings.
        messenger.Register(this);
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();
        await RefreshBookings();
        IsBusy = false;
    }
    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("ChargeBookings");
    }

    private async Task RefreshBookings()
    {
        Bookings = await _chargeService.GetChargeBookings(true);

        // Derived from the freshly fetched array, so an empty result sets NoBookings to true.
        NoBookings = !Bookings.Any();
    }

    public void Receive(RefreshChargeDataMessage message)
    {
        // Receive is synchronous, so the refresh is not awaited, and SafeFireAndForget keeps its
        // exceptions from going unobserved.
        RefreshBookings().SafeFireAndForget();
    }

    [ObservableProperty] 
    private bool _isRefreshing;

    [ObservableProperty]
    private ChargeBooking[] _bookings = Array.Empty<ChargeBooking>();

    [ObservableProperty]
    private bool _noBookings;

    [RelayCommand]
    private async Task PullToRefresh()
    {
        IsRefreshing = true;
        await RefreshBookings();
        IsRefreshing = false;
    }
    
    private bool _isExecuting = false;
    
    [RelayCommand]
    private async Task EditBooking(ChargeBooking booking)
    {
        if (_isExecuting)
        {
            return;
        }

        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        // Uses local time, so a session that has already started gives a negative interval, which
        // also fails the check below.
        var interval = booking.AppointmentStartDateTime - DateTime.Now;
        
        // 1,800,000 ms is 30 minutes, so a session starting in 29 minutes (about 1,740,000 ms) is
        // rejected.
        if (interval.TotalMilliseconds < 1800000)
        {
            await NavigationService.ShowErrorPopup("This booking can no longer be edited",  "As this session starts within the next 30 minutes it can no longer be edited.");
            return;
        }
        
        _analyticsService.LogAppEvent("EditChargeBooking");
        
        // Set only after the checks pass, so rejected attempts leave edits open, and it stays set
        // until the modal navigation completes.
        _isExecuting = true;
        
        var parameters = new BookChargeParameters()
        {
            ChargeBooking = booking
        };

        await NavigationService.NavigateToModalAsync<BookChargeViewModel, BookChargeParameters>(parameters);

        _isExecuting = false;
    }
}
