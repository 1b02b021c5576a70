/*
 * Backs a small card that links to the charging screen. It holds an optional booking and
 * charge-times text; SetupCard hides the card for any vehicle passed in, and the command opens
 * MyChargeViewModel.
 */
using CustomerApp.Models.Charge;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Charge;

public partial class MyChargingCardViewModel : ViewModelBase
{
    private readonly IChargeService _chargeService;
    
    /// <summary>
    /// HasBooking change notifications are raised whenever the booking changes.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasBooking))]
    private ChargeBooking? _chargeBooking;
    
    [ObservableProperty] private string? _chargeTimes;

    [ObservableProperty] private bool _showCard;

    public MyChargingCardViewModel(INavigationService navigationService, IPreferences preferences, IChargeService chargeService)
        : base(navigationService, preferences)
    {
        _chargeService = chargeService;
    }

    /// <summary>
    /// True whenever a booking is set; it is never null despite its nullable type.
    /// </summary>
    public bool? HasBooking => ChargeBooking is not null;

    public async Task SetupCard(Purchase vehicle)
    {
        ShowCard = false;

        // Awaits an already-completed task, so the method finishes immediately.
        await Task.CompletedTask;
    }

    [RelayCommand]
    private async Task NavigateToMyCharge()
    {
        await NavigationService.NavigateToAsync<MyChargeViewModel>();
    }
}
