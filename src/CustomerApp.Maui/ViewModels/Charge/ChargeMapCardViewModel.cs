/*
 * Backs a small map card: the constructor reads the cached charge locations into Branches once,
 * and its commands open the full FindChargerViewModel map, either plainly or with a tapped
 * branch's Id as the Guid parameter that FindChargerViewModel.Prepare accepts.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.Charge;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.LocationService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge;

public partial class ChargeMapCardViewModel : ViewModelBase
{
    private readonly IChargeService   _chargeService;
    private readonly ILocationService _locationService;

    [ObservableProperty] private ChargeLocation[] _branches = Array.Empty<ChargeLocation>();
    
    public ChargeMapCardViewModel(INavigationService navigationService,
                                  IPreferences       preferences,
                                  IChargeService     chargeService,
                                  ILocationService   locationService) : base(navigationService, preferences)
    {
        _chargeService   = chargeService;
        _locationService = locationService;
        
        // Loaded only at construction, so later cache changes do not reach Branches; a null result
        // becomes an empty array.
        var branches = _chargeService.GetCachedChargeLocations();
        Branches = branches ?? Array.Empty<ChargeLocation>();
    }

    [RelayCommand]
    private async Task NavigateToFullChargeMap()
    {
        await NavigationService.NavigateToAsync<FindChargerViewModel>();
    }

    [RelayCommand]
    private async Task NavigateToFullChargeMapWithBranch(ChargeLocation? branch)
    {
        // A null branch is ignored and no navigation happens.
        if (branch != null)
        {
            await NavigationService.NavigateToAsync<FindChargerViewModel, Guid>(branch.Id);
        }
    }

    public async Task<Location?> CheckAndGetUserLocation(bool showErrors = false)
    {
        return await _locationService.GetCurrentLocation(showErrors);
    }
}
