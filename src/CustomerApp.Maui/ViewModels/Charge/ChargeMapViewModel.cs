/*
 * Map screen used as a picker: it reuses the base map and search behaviour and reports the outcome
 * through Result, which completes with the chosen ChargeLocation, or with null when the user
 * closes the screen.
 */
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.Charge;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.LocationService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class ChargeMapViewModel : ChargeMapBaseViewModel, IViewModelResult<ChargeLocation>
{
    public Task<ChargeLocation> Result => _resultCompletionSource.Task;

    /// <summary>
    /// TrySetResult is used on it, so only the first of Close or SelectChargePoint decides the
    /// result and later calls are ignored.
    /// </summary>
    private readonly TaskCompletionSource<ChargeLocation> _resultCompletionSource = new();

    
    public ChargeMapViewModel(INavigationService  navigationService,
                              IPreferences        preferences,
                              IChargeService      chargeService,
                              IAnalyticsService   analyticsService,
                              ILocationService    locationService) : base(navigationService, preferences, chargeService, analyticsService, locationService)
    {
    }

    [RelayCommand]
    private async Task Close()
    {
        _resultCompletionSource.TrySetResult(null!);

        await NavigationService.PopAsync();
    }
    
    [RelayCommand]
    public void SelectChargePoint(ChargeLocation chargeLocation)
    {
        _resultCompletionSource.TrySetResult(chargeLocation);
        
        // The pop is started without being awaited, and SafeFireAndForget keeps a failure in it
        // from surfacing through this command.
        NavigationService.PopAsync().SafeFireAndForget();
    }

}
