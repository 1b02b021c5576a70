/*
 * Keeps a list of branches for a screen and filters it. It first refreshes branch data through the
 * branch service, then reads the cached branches. Four service toggles narrow that set into
 * Branches. Search text of three or more characters builds a separate, name-sorted
 * SearchedBranches list. Each toggle command flips a flag, and the generated change hook for that
 * flag reruns the filter asynchronously. Prepare takes a branch id, loads data first if none is
 * held, and makes the matching branch the selected one, keeping its IsSelected flag in step with
 * SelectedBranch.
 */
using System.Diagnostics.CodeAnalysis;
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.BranchService;
using CustomerApp.Services.LocationService;
using CustomerApp.Services.NavigationService;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class BranchesViewModel : ViewModelBase, IViewModel<string>
{
    private readonly IBranchService _branchService;
    private readonly IAnalyticsService _analyticsService;
    private readonly ILocationService _locationService;

    /// <summary>
    /// Unfiltered source for both the toggle filter and the search. LoadBranches replaces a null
    /// cache with an empty array, so this field is never null.
    /// </summary>
    private Branch[] _allBranches = Array.Empty<Branch>();

    [ObservableProperty] private Branch[] _branches = Array.Empty<Branch>();
    [ObservableProperty] private Branch[] _searchedBranches = Array.Empty<Branch>();
    [ObservableProperty] private string _searchText = string.Empty;

    [ObservableProperty] private bool _salesChecked;
    [ObservableProperty] private bool _rentalsChecked;
    [ObservableProperty] private bool _servicingChecked;
    [ObservableProperty] private bool _motabilityChecked;
    [ObservableProperty] private bool _isSearching;

    [ObservableProperty] public Branch _selectedBranch;
    
    private string _branchId;

    public BranchesViewModel(INavigationService navigationService, IPreferences preferences, IBranchService branchService,
        IAnalyticsService analyticsService, ILocationService locationService) : base(navigationService, preferences)
    {
        _branchService = branchService;
        Title = "Branches";
        _analyticsService = analyticsService;
        _locationService = locationService;
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        ShowNotificationIcon = BasePreferences.Get("IsLoggedInKey", false);
        _analyticsService.LogScreenView("Map Screen");
    }
    
    public void Prepare(string branchId)
    {
        // Fire-and-forget, so Prepare returns before loading or selection has finished, and errors
        // do not reach the caller.
        NavigateToBranchAsync(branchId).SafeFireAndForget();
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();
        // The refresh is awaited so that LoadBranches reads the cache only after it has been
        // updated.
        await _branchService.RefreshBranchesData(CancellationToken.None);
        await LoadBranches();
    }

    private async Task LoadBranches()
    {
        _allBranches = _branchService.GetCachedBranchesInfo() ?? Array.Empty<Branch>();
        await ApplyFilterAsync();
    }
    
    private async Task NavigateToBranchAsync(string branchId)
    {
        if (string.IsNullOrEmpty(branchId))
        {
            return;
        }
        _branchId = branchId;

        // With no branches held, data is loaded first so the lookup below can find the id. If
        // loading still yields none, nothing is selected.
        if (_allBranches.Length == 0)
        {
            await InitialiseAsync();
        }

        var branchToSelect = _allBranches.FirstOrDefault(b => b.Id == branchId);
        if (branchToSelect != null)
        {
            SetSeletedBranch(branchToSelect);
        }
    }
    
    public void SetSeletedBranch(Branch selectedBranch)
    {
        // The previous branch's flag is cleared so that at most one branch is marked as selected.
        // Passing null only clears the selection.
        if (SelectedBranch != null)
        {
            SelectedBranch.IsSelected = false;
        }

        if (selectedBranch != null)
        {
            selectedBranch.IsSelected = true;
        }

        SelectedBranch = selectedBranch;
    }


    private void ApplyFilter()
    {
        ApplyFilterAsync().SafeFireAndForget();
    }

    private async Task ApplyFilterAsync()
    {
        try
        {
            // Yields so the rest of the method runs as a later continuation, and synchronous
            // callers such as the toggle hooks return first.
            await Task.Yield();
            // With no branches loaded, Branches keeps its previous contents instead of being
            // cleared.
            if (_allBranches.Length != 0)
            {
                // Each checked flag requires the matching capability, and an unchecked flag lets
                // every branch through. With all four off, every branch is kept. With Sales and
                // Rentals on, only branches offering both remain.
                IEnumerable<Branch> sortedBranches = _allBranches
                    .Where(b => !SalesChecked || b.Sales)
                    .Where(b => !ServicingChecked || b.Servicing)
                    .Where(b => !RentalsChecked || b.Rental)
                    .Where(b => !MotabilityChecked || b.Motability);

                Branches = sortedBranches.ToArray();
            }
        }
        catch (Exception e)
        {
            _analyticsService.TrackException(e);
        }
    }

    public async Task<Location?> CheckAndGetUserLocation()
    {
        return await _locationService.GetCurrentLocation(ask: true);
    }

    [RelayCommand]
    private void ServicingOptionTapped()
    {
        ServicingChecked = !ServicingChecked;
    }

    [RelayCommand]
    private void SalesOptionTapped()
    {
        SalesChecked = !SalesChecked;
    }

    [RelayCommand]
    private void RentalsOptionTapped()
    {
        RentalsChecked = !RentalsChecked;
    }

    [RelayCommand]
    private void MotabilityOptionTapped()
    {
        MotabilityChecked = !MotabilityChecked;
    }

    partial void OnSearchTextChanged(string value)
    {
        // Under three characters only IsSearching drops, and SearchedBranches keeps its previous
        // contents.
        if (value.Length < 3)
        {
            IsSearching = false;
            return;    
        }
        IsSearching = true;
        
        // For example, "  North Park" becomes the terms "north" and "park", and a branch must
        // contain every term in its name or its address. Consecutive inner spaces give empty
        // terms, which match every branch.
        var searchTerms = value.ToLower().Trim().Split(' ');

        // Applies the toggle rules as they stand at the moment the text changes.
        IEnumerable<Branch> sortedBranches = _allBranches
                .Where(b => !SalesChecked || b.Sales)
                .Where(b => !ServicingChecked || b.Servicing)
                .Where(b => !RentalsChecked || b.Rental)
                .Where(b => !MotabilityChecked || b.Motability);
        
        foreach (var term in searchTerms) 
        {
            var trimmedTerm = term.Trim();
            // The query is deferred, so nothing is evaluated until ToArray below.
            sortedBranches = sortedBranches.Where(b => b.Name.ToLower().Contains(trimmedTerm) || b.FormattedAddress.ToLower().Contains(trimmedTerm));
        }

        sortedBranches = sortedBranches.OrderBy(x => x.Name);
        var searchedBranches = sortedBranches.ToArray();
        SearchedBranches = searchedBranches;
    }


    /// <summary>
    /// Every toggle change, from a command or a direct set, re-filters Branches.
    /// </summary>
    partial void OnSalesCheckedChanged(bool value)
    {
        ApplyFilter();
    }

    partial void OnRentalsCheckedChanged(bool value)
    {
        ApplyFilter();
    }

    partial void OnServicingCheckedChanged(bool value)
    {
        ApplyFilter();
    }

    partial void OnMotabilityCheckedChanged(bool value)
    {
        ApplyFilter();
    }
}
