/*
 * Full charger map opened from the map card: Prepare hands a location id to the base class for
 * preselection, and BookChargeSession starts a booking at a chosen location.
 */
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.Charge;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.LocationService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class FindChargerViewModel : ChargeMapBaseViewModel, IViewModel<Guid>
{
    public FindChargerViewModel(INavigationService navigationService, IPreferences preferences,
                                IChargeService chargeService, IAnalyticsService analyticsService,
                                ILocationService locationService) : base(navigationService, preferences, chargeService,
                                                                         analyticsService, locationService)
    {
        Title = "Find a new charger";
    }

    public void Prepare(Guid locationId)
    {
        SetSelectedLocation(locationId);
    }

    [RelayCommand]
    private async Task BookChargeSession(ChargeLocation chargeLocation)
    {
        // Without a connection the user gets the connection error popup and no booking screen is
        // opened.
        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }
        
        // The location is wrapped in BookChargeParameters, and the booking screen is pushed
        // modally with it.
        var parameters = new BookChargeParameters
        {
            ChargeLocation = chargeLocation
        };
        
        await NavigationService.NavigateToModalAsync<BookChargeViewModel, BookChargeParameters>(parameters);
    }
}
