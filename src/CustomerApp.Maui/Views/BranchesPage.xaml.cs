/*
 * Map screen for branches, with markers, a search entry and result list, a filter panel and a
 * sliding branch-info panel, each backed by a fader. Marker taps and search results pass the
 * branch to the view model's SetSeletedBranch. Separately, whenever the info view's binding
 * context becomes a Branch, the panel slides up to show its first section and the map recentres.
 * The expand control grows the panel to full height or docks it near the top with scrolling. Map
 * taps, fader taps and the filter button close panels and reset markers.
 */
using System.Diagnostics.CodeAnalysis;
using CustomerApp.Controls;
using CustomerApp.Extensions;
using CustomerApp.Helpers;
using CustomerApp.Models;
using CustomerApp.ViewModels;
using CustomerApp.Views.Components;
using Microsoft.Maui.Controls.Maps;
using MapExtensions = CustomerApp.Extensions.MapExtensions;

namespace CustomerApp.Views;

/// <summary>
/// Pairs the icons a tab shows when selected and unselected.
/// </summary>
public interface ITabPage
{
    public ImageSource SelectedImageSource { get; }
    public ImageSource UnSelectedImageSource { get; }
}

public partial class BranchesPage : ITabPage
{
    /// <summary>
    /// Length in milliseconds of every slide and fade on this page.
    /// </summary>
    private const uint AnimationSpeed = 300;

    public ImageSource SelectedImageSource { get; } = ImageSource.FromFile("branches_icon_grey_filled.png");

    public ImageSource UnSelectedImageSource { get; } = ImageSource.FromFile("branches_icon_grey.png");

    public BranchesPage(BranchesViewModel vm)
    {
        InitializeComponent();

        // Assign view properties
        BindingContext = vm;
        IconImageSource = UnSelectedImageSource;
        BranchInfoView.OnExpandTapped += ExpandBranchInfo;
        // Null or non-Branch contexts are ignored, so clearing the info view's context does not
        // open the panel.
        BranchInfoView.BindingContextChanged += (sender, _) =>
        {
            if (sender is not BranchInfoView userView) return;
            if (userView.BindingContext is not Branch branch) return;
            ShowBranchInfo(branch).SafeFireAndForget();
        };
        
        // watch for changes in search
        SearchEntry.TextChanged += SearchEntry_TextChanged;
    }
    
    /// <summary>
    /// Clearing the search text in CloseSearchResultsView also raises this, so it hides the filter
    /// panel too.
    /// </summary>
    private void SearchEntry_TextChanged(object? sender, TextChangedEventArgs e)
    {
        CloseFilterView();
    }

    /// <summary>
    /// Hides the base ViewModel with a BranchesViewModel-typed one; any other binding context
    /// throws ArgumentException.
    /// </summary>
    public BranchesViewModel ViewModel => BindingContext as BranchesViewModel ?? throw new ArgumentException("Shouldn't be here");

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Map.IsShowingUser = true;
    }

    private void OnCustomMarkerClicked(object sender, object? bindingContext)
    {
        if (bindingContext is Branch branch)
        {
            ViewModel.SetSeletedBranch(branch);
        }
    }

    private async Task ShowBranchInfo(Branch branch)
    {
        BranchInfoView.ScrollView.IsEnabled = false;
        CloseFilterView();
        CloseSearchResultsView();
        KeyboardHelper.HideKeyboard();
        // After the pause the code may run off the UI thread, so the layout work is marshalled
        // back to the main thread.
        await Task.Delay(100).ConfigureAwait(false);
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var height = Height;
            var firstSectionHeight = BranchInfoView.FirstSectionHeight;
            
            // Move
            BranchInfoView.TranslateTo(0, height - firstSectionHeight, AnimationSpeed, Easing.SinInOut);
            UserTarget.TranslateTo(0, -firstSectionHeight, AnimationSpeed, Easing.SinInOut);
            
            //Map

            if (Map.VisibleRegion?.Radius.Miles > 8) { 
                MapExtensions.MoveMapToLocation(Map,
                    branch.Location,
                    null,
                    true);
            }
            else
            {
                MapExtensions.MoveMapToLocation(Map,
                    branch.Location,
                    Map.VisibleRegion?.Radius,
                    true);
            }

            Map.ChangeMarkerIcon(branch);
        }); 
    }

    /// <summary>
    /// Acts as a toggle: an expanded panel collapses back to its first section rather than closing.
    /// </summary>
    private void ExpandBranchInfo()
    {
        if (BranchInfoView.IsExpanded)
        {
            CloseBranchInfo(false);
            return;
        }

        // Fader
        BranchInfoFader.IsVisible = true;
        BranchInfoFader.FadeTo(1, AnimationSpeed, Easing.SinInOut);
        
        var totalHeight = BranchInfoView.FirstSectionHeight + BranchInfoView.SecondSectionHeight;
        BranchInfoView.IsExpanded = true;

        // Split?
        if (totalHeight + 20 > Height)
        {
            BranchInfoView.ScrollView.IsEnabled = true;
            BranchInfoView.TranslateTo(0, 80, AnimationSpeed, Easing.SinInOut);
            BranchInfoView.ScrollView.Margin = new Thickness(0, 0, 0, 80);
        }
        else
        {
            BranchInfoView.TranslateTo(0, Height - totalHeight, AnimationSpeed, Easing.SinInOut);
        }
    }

    /// <summary>
    /// Clears every overlay and the branch selection, returning the map to its plain state.
    /// </summary>
    private void OnMapClicked(object sender, MapClickedEventArgs e)
    {
        CloseSearchResultsView();
        CloseFilterView();
        CloseBranchInfo();
        KeyboardHelper.HideKeyboard();
        ViewModel.SetSeletedBranch(null);
        Map.ResetMarkers();
    }

    private void CloseSearchResultsView()
    {
        SearchEntry.Text = "";
    }

    private void CloseFilterView()
    {
        FilterView.IsVisible = false;
    }

    /// <summary>
    /// With fully true the panel moves to page height, fully off-screen, and UserTarget returns to
    /// 0. With false it stays at height minus the first section. Both reset scrolling and the
    /// docked margin.
    /// </summary>
    private void CloseBranchInfo(bool fully = true)
    {
        var height = Height;
        var second = 0.0;
        
        if (fully)
        {
            UserTarget.TranslateTo(0, 0, AnimationSpeed, Easing.SinInOut);
        }
        else
        {
            second = BranchInfoView.FirstSectionHeight;
        }

        BranchInfoView.ScrollView.IsEnabled = false;
        BranchInfoView.ScrollView.ScrollToAsync(0, 0, false).SafeFireAndForget();
        BranchInfoView.ScrollView.Margin = new Thickness(0, 0, 0, 0);
        BranchInfoView.TranslateTo(0, height - second, AnimationSpeed, Easing.SinInOut);
        BranchInfoView.IsExpanded = false;

        HideBranchInfoFader().SafeFireAndForget();
    }

    private void BranchInfoFader_Tapped(object sender, TappedEventArgs e)
    {
        Map.ResetMarkers();
        CloseBranchInfo();
        HideBranchInfoFader().SafeFireAndForget();
    }

    private void FilterViewFader_Tapped(object sender, TappedEventArgs e)
    {
        CloseFilterView();
        HideFilterViewFader().SafeFireAndForget();
    }

    /// <summary>
    /// Awaiting the fade before hiding keeps the fader from vanishing mid-animation.
    /// </summary>
    private async Task HideBranchInfoFader()
    {
        await BranchInfoFader.FadeTo(0, AnimationSpeed, Easing.SinInOut);
        BranchInfoFader.IsVisible = false;
    }

    private async Task HideFilterViewFader()
    {
        await FilterViewFader.FadeTo(0, AnimationSpeed, Easing.SinInOut);
        FilterViewFader.IsVisible = false;
    }

    private void MoveRegionToUserLocation(object sender, EventArgs e)
    {
        MoveRegionToUserLocationAsync().SafeFireAndForget();
    }

    private async Task MoveRegionToUserLocationAsync()
    {
        var result = await ViewModel.CheckAndGetUserLocation();
        // A null result from the location check leaves the map where it is.
        if (result != null)
        {
            MapExtensions.MoveMapToLocation(Map,
                new Microsoft.Maui.Devices.Sensors.Location(result.Latitude, result.Longitude));
        }
    }

    private void ImageButton_OnClicked(object sender, EventArgs e)
    {
        FilterView.IsVisible = !FilterView.IsVisible;

        // Opening the filter fades its backdrop in and closes any branch panel and marker
        // highlight.
        if (FilterView.IsVisible)
        {
            FilterViewFader.IsVisible = true;
            FilterViewFader.FadeTo(1, AnimationSpeed, Easing.SinInOut);
            CloseBranchInfo();
            Map.ResetMarkers();
        }
        else
        {
            HideFilterViewFader().SafeFireAndForget();
        }
    }

    private void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.Count == 0)
            return;

        if (e.CurrentSelection.FirstOrDefault() is not Branch branch)
            return;

        // Clearing SelectedItem lets the same branch be picked again. It raises this handler once
        // more with an empty selection, which the first guard ignores.
        CollectionView.SelectedItem = null;
        SearchEntry.Text = "";
        ViewModel.SetSeletedBranch(branch);
    }
}
