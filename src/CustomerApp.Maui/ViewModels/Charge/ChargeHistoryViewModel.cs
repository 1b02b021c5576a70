/*
 * Loads the user's charge history once during initialisation, sorts it newest first by appointment
 * start, and opens a receipt popup for a chosen booking. IsBusy is raised in the constructor and
 * cleared only after InitialiseAsync finishes loading. A null or empty result sets NoChargeHistory
 * and leaves the list at its empty default.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.Charge;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;
using MonkeyCache;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class ChargeHistoryViewModel : ViewModelBase
{
    private readonly IChargeService _chargeService;
    private readonly IAnalyticsService _analyticsService;

    public ChargeHistoryViewModel(
        INavigationService navigationService,
        IPreferences preferences,
        IChargeService chargeService,
        IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _chargeService = chargeService;
        _analyticsService = analyticsService;
        Title = "Charge history";
        ShowNotificationIcon = false;
        IsBusy = true;
    }

    [RelayCommand]
    private async Task OpenReceipt(Guid bookingId)
    {
        _analyticsService.LogAppEvent("ChargeReceiptClick");
        // Matches on booking id within the sorted list, and entries without a booking never match.
        // If nothing matches, or the match has no Cdr, no popup opens.
        var chargeHistoryBooking = OrderedChargeHistory.FirstOrDefault(h => h.Booking?.BookingId == bookingId);

        if (chargeHistoryBooking is {Cdr: not null})
            await NavigationService.NavigateToModalAsync<ChargeReceiptPopupViewModel, Cdr>(chargeHistoryBooking.Cdr);
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("ChargeHistory");
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();
        await LoadChargeHistoryAsync();
        // Cleared after loading whether or not any history came back.
        IsBusy = false;
    }

    private async Task LoadChargeHistoryAsync()
    {
        var chargeHistory = await  _chargeService.GetChargeHistories();

        if (chargeHistory is null || !chargeHistory.Any())
            NoChargeHistory = true;
        else
            OrderedChargeHistory = chargeHistory
                .OrderByDescending(n => n?.Booking?.AppointmentStartDateTime)
                .ToArray();
    }

    [ObservableProperty] 
    private ChargeHistoryBooking[] _orderedChargeHistory = Array.Empty<ChargeHistoryBooking>();

    [ObservableProperty] 
    private bool _noChargeHistory;
}
