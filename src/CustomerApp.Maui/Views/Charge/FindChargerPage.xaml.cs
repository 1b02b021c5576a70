/*
 * Runs a map page where choosing a charge location, by tapping its marker or picking a search
 * result, slides up an info panel. A marker tap sets a new ChargeLocationViewModel as the panel's
 * binding context, and the BindingContextChanged handler then calls ShowChargeLocInfo; the view
 * model can also call it through its GoToLocation delegate. ShowChargeLocInfo raises the panel to
 * its first section, lifts the user marker, recentres the map and highlights the marker. The
 * expand tap switches between the full panel with a fader behind it and the first section only,
 * and map or fader taps close the panel and reset the markers.
 */
using System.Diagnostics.CodeAnalysis;
using AsyncAwaitBestPractices;
using CustomerApp.Controls;
using CustomerApp.Extensions;
using CustomerApp.Helpers;
using CustomerApp.Models.Charge;
using CustomerApp.ViewModels.Charge;
using Microsoft.Maui.Controls.Maps;
using CustomerApp.Views.Popups;

namespace CustomerApp.Views.Charge;

public partial class FindChargerPage
{
    /// <summary>
    /// Duration in milliseconds used by every slide and fade here, so the panel, fader and user
    /// target move together.
    /// </summary>
    const uint AnimationSpeed = 300;
    
    [NotNull] public ImageSource? SelectedImageSource { get; } = ImageSource.FromFile("charge_pin_selected.png");
    [NotNull] public ImageSource? UnSelectedImageSource { get; } = ImageSource.FromFile("charge_pin_unselected.png");
    
    public FindChargerPage(FindChargerViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        
        // Lets the view model open the panel for a location without a marker tap.
        vm.GoToLocation = ShowChargeLocInfo; 
        IconImageSource = UnSelectedImageSource;

        ChargeLocationInfoView.OnExpandTapped += ExpandChargeLocationInfo;
        // Setting the panel's BindingContext is what opens it; a null context or any other type is
        // ignored.
        ChargeLocationInfoView.BindingContextChanged += (sender, args) =>
        {
            if (sender is not ChargeLocationInfoView view) return;

            if (view.BindingContext is not ChargeLocationViewModel cVm) return;
            ShowChargeLocInfo(cVm.ChargeLocation).SafeFireAndForget();
        };
    }

    /// <summary>
    /// Throws if the binding context is ever something other than FindChargerViewModel.
    /// </summary>
    public FindChargerViewModel ViewModel =>
        (BindingContext as FindChargerViewModel) ?? throw new ArgumentException("Shouldn't be here");

    protected override void OnAppearing()
    {
        base.OnAppearing();

        Map.IsShowingUser = true;
    }

    void OnCustomMarkerClicked(object sender, object bindingContext)
    {
        if (bindingContext is not ChargeLocation branch) return;
        ChargeLocationInfoView.BindingContext = new ChargeLocationViewModel(branch);
    }
    
    async Task ShowChargeLocInfo(ChargeLocation branch)
    {
        // Scrolling stays off while the panel is collapsed; only ExpandChargeLocationInfo turns it
        // back on.
        ChargeLocationInfoView.ScrollView.IsEnabled = false;
        CloseSearchResultsView();
        KeyboardHelper.HideKeyboard();

        // Physical click tap delay
        await Task.Delay(100).ConfigureAwait(false);
        
        // After ConfigureAwait(false) the code may resume off the UI thread, so view and map work
        // is sent back to the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var height = base.Height;
            var showHeight = ChargeLocationInfoView.FirstSectionHeight;
            // Page height minus the first section height leaves just that section showing: height
            // 800 and section 200 put the panel at 600, and UserTarget rises 200 to stay above it.
            ChargeLocationInfoView.TranslateTo(0, height - showHeight, AnimationSpeed, Easing.SinInOut);
            UserTarget.TranslateTo(0, -showHeight, AnimationSpeed, Easing.SinInOut);

            // Past 8 miles a null radius is passed, otherwise the current radius keeps the zoom; a
            // null VisibleRegion fails the test and also passes null.
            if (Map.VisibleRegion?.Radius.Miles > 8)
                Map.MoveMapToLocation(branch.Location, null, animated: true);
            else
                Map.MoveMapToLocation(branch.Location, Map.VisibleRegion?.Radius, animated: true);

            Map.ChangeMarkerIcon(branch);
        });
    }
    
    void ExpandChargeLocationInfo()
    {
        // When already expanded, the tap collapses to the first section rather than closing.
        if (ChargeLocationInfoView.IsExpanded)
        {
            CloseChargeLocationInfo(false);
            return;
        }

        ChargeLocationInfoFader.IsVisible = true;
        ChargeLocationInfoFader.FadeTo(1, AnimationSpeed, Easing.SinInOut);
        var totalHeight = ChargeLocationInfoView.FirstSectionHeight + ChargeLocationInfoView.RemainingSectionHeight;
        ChargeLocationInfoView.IsExpanded = true;

        // If the content plus 20 is taller than the page, the panel is pinned 80 from the top and
        // scrolls; otherwise its bottom meets the page's: height 800, total 500 gives 300.
        if (totalHeight + 20 > Height)
        {
            ChargeLocationInfoView.ScrollView.IsEnabled = true;
            ChargeLocationInfoView.TranslateTo(0, 80, AnimationSpeed, Easing.SinInOut);
            ChargeLocationInfoView.ScrollView.Margin = new Thickness(0, 0, 0, 0);
        }
        else
            ChargeLocationInfoView.TranslateTo(0, Height - totalHeight, AnimationSpeed, Easing.SinInOut);
    }

    void OnMapClicked(object sender, MapClickedEventArgs e)
    {
        CloseSearchResultsView();
        CloseChargeLocationInfo();
        KeyboardHelper.HideKeyboard();
        
        ViewModel.SetSelectedChargeLocation(null);
        Map.ResetMarkers();
    }
    
    void CloseSearchResultsView()
    {
        SearchEntry.Text = "";
    }

    /// <summary>
    /// Standard way to close the Branch Info View
    /// </summary>
    /// <param name="fully">true = move completely off screen, false = move mostly off screen</param>
    void CloseChargeLocationInfo(bool fully = true)
    {
        // Closing fully moves the panel's top to the page height and returns UserTarget to 0;
        // otherwise the first section stays visible.
        var height = Height;
        var hideHeight = 0.0;

        if (fully)
        {
            UserTarget.TranslateTo(0, 0, AnimationSpeed, Easing.SinInOut);
        } else
            hideHeight = ChargeLocationInfoView.FirstSectionHeight;
        
        ChargeLocationInfoView.ScrollView.IsEnabled = false;
        // Reset to the top without animation so the next opening starts at the top.
        ChargeLocationInfoView.ScrollView.ScrollToAsync(0, 0, false).SafeFireAndForget();
        ChargeLocationInfoView.ScrollView.Margin = new Thickness(0, 0, 0, 0);
        
        ChargeLocationInfoView.TranslateTo(0, height - hideHeight, AnimationSpeed, Easing.SinInOut);
        ChargeLocationInfoView.IsExpanded = false;

        HideBranchInfoFader().SafeFireAndForget();
    }
    
    async Task HideBranchInfoFader()
    {
        // Hidden only after the fade completes, so the fader does not vanish mid-fade.
        await ChargeLocationInfoFader.FadeTo(0, AnimationSpeed, Easing.SinInOut);
        ChargeLocationInfoFader.IsVisible = false;
    }
    
    void ChargeLocationInfoFader_Tapped(object sender, TappedEventArgs e)
    {
        Map.ResetMarkers();
        CloseChargeLocationInfo();
        HideBranchInfoFader().SafeFireAndForget();
    }
    
    void MoveRegionToUserLocation(object sender, EventArgs e)
    {
        MoveRegionToUserLocationAsync().SafeFireAndForget();
    }
    
    private async Task MoveRegionToUserLocationAsync()
    {
        var location = await ViewModel.CheckAndGetUserLocation(true);
        // Without a location the map is left as it is; otherwise MapHelper derives a midpoint and
        // radius from the user and charge locations.
        if (location is null) return;
        var info = MapHelper.CalculateMapLoading(location, ViewModel.ChargeLocations);
        
        Map.MoveMapToLocation(new Microsoft.Maui.Devices.Sensors.Location(info.MidPointLat, info.MidPointLong),
            info.Radius, animated: true);
    }

    void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.FirstOrDefault() is not ChargeLocation selected)
            return;

        // Clearing the selection lets the same result be picked again; the resulting empty
        // SelectionChanged is skipped by the check above.
        CollectionView.SelectedItem = null;
        SearchEntry.Text = "";
        ViewModel.SetSelectedChargeLocation(selected);
        
    }
}
