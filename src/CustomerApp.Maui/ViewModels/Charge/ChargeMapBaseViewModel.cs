/*
 * Shared map logic for the charger screens: InitialiseAsync reads the cached charge locations
 * once, ChargeLocations exposes all of them, and a separate SearchedLocations set is filtered as
 * SearchText changes. Selection lives in two places, the IsSelected flag on each ChargeLocation
 * and the wrapping SelectedChargeLocation view model, and SetSelectedChargeLocation keeps them in
 * step. A subclass preselects a location by passing its id to SetSelectedLocation, which only
 * takes effect if called before InitialiseAsync, since the id is read only while loading.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Extensions;
using CustomerApp.Models.Charge;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.LocationService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace CustomerApp.ViewModels.Charge;

public abstract partial class ChargeMapBaseViewModel : ViewModelBase
{
    private readonly IChargeService _chargeService;
    private readonly IAnalyticsService _analyticsService;
    private readonly ILocationService _locationService;

    [ObservableProperty] private bool _isSearching;
    [ObservableProperty] private ChargeLocationViewModel _selectedChargeLocation;
    private Guid           _selectedLocationId;

    public Func<ChargeLocation, Task>? GoToLocation { get; set; }

    /// <summary>
    /// Unfiltered list that every search starts from; ChargeLocations is assigned this same array.
    /// </summary>
    private ChargeLocation[] _allChargeLocations = Array.Empty<ChargeLocation>();
    [ObservableProperty] private ChargeLocation[] _chargeLocations = Array.Empty<ChargeLocation>();
    [ObservableProperty] private ChargeLocation[] _searchedLocations = Array.Empty<ChargeLocation>();
    [ObservableProperty] private string           _searchText = string.Empty;

    protected ChargeMapBaseViewModel(INavigationService  navigationService,
                                     IPreferences        preferences,
                                     IChargeService      chargeService,
                                     IAnalyticsService   analyticsService,
                                     ILocationService    locationService) : base(navigationService, preferences)
    {
        _chargeService   = chargeService;
        _analyticsService= analyticsService;
        _locationService = locationService;
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        ShowNotificationIcon = false;
        _analyticsService.LogScreenView("Map Screen");
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();
        
        LoadChargeLocations();
    }

    /// <summary>
    /// Clears the old model's IsSelected flag before flagging the new one, so the previous pick
    /// does not stay highlighted; passing null just deselects.
    /// </summary>
    public void SetSelectedChargeLocation(ChargeLocation chargeLocation)
    {
        // Un-select the currently selected location.
        if (SelectedChargeLocation != null)
        {
            SelectedChargeLocation.ChargeLocation.IsSelected = false;
        }

        if (chargeLocation != null)
        {
            chargeLocation.IsSelected = true;
        }
        
        SelectedChargeLocation = chargeLocation == null ? null : new ChargeLocationViewModel(chargeLocation);
    }

    private void LoadChargeLocations()
    {
        var locations = _chargeService.GetCachedChargeLocations();
        _allChargeLocations = locations ?? Array.Empty<ChargeLocation>();

        // Preselects the location whose id was stored by SetSelectedLocation; if no cached
        // location has that id, the selection is left alone.
        var location = _allChargeLocations.FirstOrDefault(l => l.Id == _selectedLocationId);
        if (location != null)
        {
            location.IsSelected    = true;
            SelectedChargeLocation = new ChargeLocationViewModel(location);
        }

        ChargeLocations = _allChargeLocations;
    }

    protected void SetSelectedLocation(Guid locationId)
    {
        _selectedLocationId = locationId;
    }

    public async Task<Location?> CheckAndGetUserLocation(bool showErrors = false)
    {
        return await _locationService.GetCurrentLocation(showErrors);
    }

    partial void OnSearchTextChanged(string value)
    {
        // Fewer than three characters ends search mode but leaves SearchedLocations as it was.
        if (value.Length < 3)
        {
            IsSearching = false;
            return;
        }
        
        IsSearching = true;
        
        // Repeated spaces yield empty terms, and an empty term matches every location, so it
        // filters nothing.
        string[] searchTerms = value.ToLower().Trim().Split(' ');
        var locations = _allChargeLocations.AsEnumerable(); // Start with all locations as sequence.
        
        foreach (string trimmedTerm in searchTerms.Select(term => term.Trim()))
        {
            // Each term adds another Where, so a location must contain every term in its
            // lower-cased name, address or postcode; for "high st", both "high" and "st" must
            // appear somewhere in those fields.
            locations = locations.Where(c =>
                c.Name.ToLower().Contains(trimmedTerm) ||
                c.Address.ToLower().Contains(trimmedTerm) ||
                c.Postcode.ToLower().Contains(trimmedTerm));
        }
        
        // Correcting the ordering of results after filtering
        SearchedLocations = locations.OrderBy(x => x.ToString()).ToArray();
    }
}
