/*
 * Lets the user pick a charge location, either from a list of previously used locations or from a
 * modal map, and hands the choice back through the Result task. Prepare must be called first to
 * fill the recent list. Each selection path clears earlier selection flags, marks the chosen
 * location, completes the result and pops the page. Closing without a choice completes the result
 * with null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.Charge;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class SelectChargeLocationViewModel : ViewModelFormBase,
    IViewModel<IList<ChargeLocation>, ChargeLocation>
{
    private readonly IChargeService _chargeService;
    private readonly IAnalyticsService _analyticsService;

    /// <summary>
    /// Completed with TrySetResult, so only the first completion counts and later ones are ignored.
    /// </summary>
    private readonly TaskCompletionSource<ChargeLocation> _resultCompletionSource =
        new TaskCompletionSource<ChargeLocation>();

    [ObservableProperty] private List<ChargeLocation> _previouslyUsedChargers = new List<ChargeLocation>();
    [ObservableProperty] private ChargeLocation _selectedBranch;
    /// <summary>
    /// Stops Close from running again while its PopAsync is still being awaited.
    /// </summary>
    bool _isExecuting = false;

    public SelectChargeLocationViewModel(INavigationService navigationService,
        IChargeService chargeService, IPreferences preferences,
        IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _chargeService = chargeService;
        _analyticsService = analyticsService;
    }

    public Task<ChargeLocation> Result => _resultCompletionSource.Task;

    public void Prepare(IList<ChargeLocation> previouslyUsedLocations)
    {
        // ToList gives a List, which ClearSelectedBranches needs for ForEach.
        PreviouslyUsedChargers = previouslyUsedLocations.ToList();
    }

    [RelayCommand]
    private async Task SelectFromRecent(ChargeLocation branch)
    {
        ClearSelectedBranches();
        branch.IsSelected = true;
        SelectedBranch = branch;
        _analyticsService.LogAppEvent("ChargeSelectReceiptLocation");
        // The result is set before popping here, whereas Close pops first.
        _resultCompletionSource.TrySetResult(SelectedBranch);
        await NavigationService.PopAsync();
    }

    [RelayCommand]
    private async Task SelectNewChargeLocation()
    {
        ClearSelectedBranches();

        var result = await NavigationService.NavigateToModalAsync<ChargeMapViewModel, ChargeLocation>();
        // A null result means the map was dismissed without a choice, so this page stays open with
        // nothing selected.
        if (result != null)
        {
            _analyticsService.LogAppEvent("ChargeSelectNewLocation");
            SelectedBranch = result;
            SelectedBranch.IsSelected = true;

            await Task.Delay(200);
            await Close();
        }
    }

    [RelayCommand]
    private async Task Close()
    {
        if (_isExecuting == true)
            return;
        _isExecuting = true;
        await NavigationService.PopAsync();
        // If nothing was chosen, SelectedBranch is still null and the caller receives null.
        _resultCompletionSource.TrySetResult(SelectedBranch);
        _isExecuting = false;
    }

    private void ClearSelectedBranches()
    {
        // Only the recent locations are reset; a location picked from the map is not in this list.
        PreviouslyUsedChargers.ForEach(c => { c.IsSelected = false; });
        SelectedBranch = null;
    }
}
