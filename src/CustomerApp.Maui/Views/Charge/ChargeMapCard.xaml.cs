/*
 * Map card that, once a ChargeMapCardViewModel is bound, asks it for the user's location and fits
 * the map to a region around that location and the branches, then hides the loading indicator.
 * Taps on a pin or on the map start the view model's navigation commands, and a button moves the
 * map to the user's location.
 */
using AsyncAwaitBestPractices;
using CustomerApp.Extensions;
using CustomerApp.Helpers;
using CustomerApp.ViewModels.Charge;
using Microsoft.Maui.Controls.Maps;

namespace CustomerApp.Views.Charge;

public partial class ChargeMapCard : ContentView
{
    /// <summary>
    /// Stays null until a matching view model is bound, so before that every handler does nothing.
    /// </summary>
    private ChargeMapCardViewModel? _viewModel;

    public ChargeMapCard() => InitializeComponent();

    protected override async void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        
        if (BindingContext is not ChargeMapCardViewModel model)
            return;
        
        _viewModel = model;
        if (_viewModel is null)
            return;

        var location = await _viewModel.CheckAndGetUserLocation(false);
        // With no location the map keeps its position, but the indicator below is still hidden.
        if (location is not null)
        {
            var mapInfo = MapHelper.CalculateMapLoading(location, _viewModel.Branches);
            ChargeMap.MoveMapToLocation(new Location(mapInfo.MidPointLat, mapInfo.MidPointLong), mapInfo.Radius);
        }
        
        MapActivityIndicator.IsRunning = false;
        MapIndicatorGrid.IsVisible = false;
    }

    /// <summary>
    /// The clicked branch object from the event is passed on as the command parameter.
    /// </summary>
    private void Pin_BranchMarkerClicked(object? sender, object? e) =>
        _viewModel?.NavigateToFullChargeMapWithBranchCommand.ExecuteAsync(e).SafeFireAndForget();

    private void ChargeMap_MapClicked(object? sender, MapClickedEventArgs e) =>
        _viewModel?.NavigateToFullChargeMapCommand.ExecuteAsync(null).SafeFireAndForget();
    
    private async Task MoveRegionToUserLocationAsync()
    {
        var location = await _viewModel?.CheckAndGetUserLocation(true)!;
        if(location != null)
            ChargeMap.MoveMapToLocation(new Location(location.Latitude, location.Longitude), null, true);
    }

    private void ViewTappedButtonBehavior_OnTapped(object? sender, EventArgs e) =>
        MoveRegionToUserLocationAsync().SafeFireAndForget();
}
