/*
 * Drives a map popup where tapping a charge location marker or picking one from a search list
 * slides an info panel up over the map. Assigning a ChargeLocationViewModel to the info view's
 * binding context starts the slide-in, recentres the map and changes that marker's icon. The
 * panel's expand control switches between a partly shown panel and a fully expanded one with a
 * fading backdrop. Tapping the map or the backdrop slides the panel away and resets the markers.
 */
using CustomerApp.Controls;
using CustomerApp.Extensions;
using CustomerApp.Helpers;
using CustomerApp.Models.Charge;
using CustomerApp.ViewModels.Charge;
using CustomerApp.Views.Popups;
using AsyncAwaitBestPractices;

namespace CustomerApp.Views.Charge;

public partial class ChargeMapPopup : BaseModalPopupPage
{
	public ChargeMapPopup(ChargeMapViewModel vm)
	{
		InitializeComponent();

		BindingContext = vm;

		ChargeLocationInfoView.OnExpandTapped += ExpandChargeLocationInfo;
		
		// The panel is shown from here rather than from the marker handler, so any assignment of a
		// ChargeLocationViewModel to the info view brings it into view.
		ChargeLocationInfoView.BindingContextChanged += (sender, _) =>
		{
			if (sender is ChargeLocationInfoView view)
			{
				if (view.BindingContext is ChargeLocationViewModel chargeLocVm)
				{
					ShowChargeLocInfo(chargeLocVm.ChargeLocation).SafeFireAndForget();
				}
			}
		};
	}

	private const uint AnimationSpeed = 300;

	/// <summary>
	/// Throws whenever the binding context is not a ChargeMapViewModel.
	/// </summary>
	public ChargeMapViewModel ViewModel => BindingContext as ChargeMapViewModel ?? throw new ArgumentException("Shouldn't be here");

	protected override void OnAppearing()
	{
		base.OnAppearing();
		Map.IsShowingUser = true;
	}

	private void OnCustomMarkerClicked(object sender, object bindingContext)
	{
		if (bindingContext is ChargeLocation chargeLocation)
		{
			ChargeLocationInfoView.BindingContext = new ChargeLocationViewModel(chargeLocation);
		}
	}

	private async Task ShowChargeLocInfo(ChargeLocation chargeLocation)
	{
		ChargeLocationInfoView.ScrollView.IsEnabled = false;
		KeyboardHelper.HideKeyboard();

		// ConfigureAwait(false) lets the code after the delay resume off the UI thread, so layout
		// reads and animations are sent back to the main thread.
		await Task.Delay(100).ConfigureAwait(false);

		MainThread.BeginInvokeOnMainThread(() =>
		{
			var mapHeight = Map.Height;
			var firstSectionHeight = ChargeLocationInfoView.FirstSectionHeight;
			// TranslateTo moves the view relative to its laid-out position, so only the first
			// section stays visible above the map's bottom edge; for a map 800 high with a 200
			// first section, the panel goes to Y 600 and UserTarget goes up 200.
			ChargeLocationInfoView.TranslateTo(0, mapHeight - firstSectionHeight, AnimationSpeed, Easing.SinInOut);
			UserTarget.TranslateTo(0, -firstSectionHeight, AnimationSpeed, Easing.SinInOut);

			var mapRadius = Map.VisibleRegion?.Radius;

			// Beyond an 8 mile radius the map recentres at its default zoom, otherwise the current
			// radius is kept. A null VisibleRegion makes the comparison false, so a null radius is
			// passed.
			if (mapRadius?.Miles > 8)
			{
				Map.MoveMapToLocation(chargeLocation.Location);
			}
			else
			{
				Map.MoveMapToLocation(chargeLocation.Location, Map.VisibleRegion?.Radius);
			}

			Map.ChangeMarkerIcon(chargeLocation);
		});
	}

	private void ExpandChargeLocationInfo()
	{
		if (ChargeLocationInfoView.IsExpanded)
		{
			CloseChargeLocationInfo(fully: false);
		}
		else
		{
			ChargeLocationInfoFader.IsVisible = true;
			ChargeLocationInfoFader.FadeTo(1, AnimationSpeed, Easing.SinInOut);
			var totalSectionSize = ChargeLocationInfoView.FirstSectionHeight + ChargeLocationInfoView.RemainingSectionHeight;
			ChargeLocationInfoView.IsExpanded = true;

			// When the whole panel plus 20 doesn't fit the page, it is pinned 80 from the top and
			// made scrollable. Otherwise its bottom meets the page bottom: height 900 and total
			// 500 give Y 400.
			if (totalSectionSize + 20 > Height)
			{
				ChargeLocationInfoView.ScrollView.IsEnabled = true;
				ChargeLocationInfoView.TranslateTo(0, 80, AnimationSpeed, Easing.SinInOut);
				ChargeLocationInfoView.ScrollView.Margin = new Thickness(0, 0, 0, 0);
			}
			else
			{
				ChargeLocationInfoView.TranslateTo(0, Height - totalSectionSize, AnimationSpeed, Easing.SinInOut);
			}
		}
	}

	private void OnMapClicked(object sender, Microsoft.Maui.Controls.Maps.MapClickedEventArgs e)
	{
		CloseChargeLocationInfo();
		KeyboardHelper.HideKeyboard();
		ViewModel.SetSelectedChargeLocation(null);
		Map.ResetMarkers();
	}

	private void CloseChargeLocationInfo(bool fully = true)
	{
		// With fully set, Y equals the page height and the panel leaves the screen. Otherwise it
		// collapses back to showing only its first section.
		var mapHeight = this.Height;
		var scrollPosition = 0.0;

		if (fully)
		{
			UserTarget.TranslateTo(0, 0, AnimationSpeed, Easing.SinInOut);
		}
		else
		{
			scrollPosition = ChargeLocationInfoView.FirstSectionHeight;
		}

		ChargeLocationInfoView.ScrollView.IsEnabled = false;
		// The scroll reset is not animated, so the panel reopens at its top.
		ChargeLocationInfoView.ScrollView.ScrollToAsync(0, 0, false).SafeFireAndForget();
		ChargeLocationInfoView.ScrollView.Margin = new Thickness(0, 0, 0, 0);
		ChargeLocationInfoView.TranslateTo(0, mapHeight - scrollPosition, AnimationSpeed, Easing.SinInOut);
		ChargeLocationInfoView.IsExpanded = false;

		HideBranchInfoFader().SafeFireAndForget();
	}

	private void ChargeLocationInfoFader_Tapped(object sender, TappedEventArgs e)
	{
		Map.ResetMarkers();
		CloseChargeLocationInfo();
		HideBranchInfoFader().SafeFireAndForget();
	}

	private async Task HideBranchInfoFader()
	{
		await ChargeLocationInfoFader.FadeTo(0, AnimationSpeed, Easing.SinInOut);
		ChargeLocationInfoFader.IsVisible = false;
	}
	
	private void MoveRegionToUserLocation(object sender, EventArgs e)
	{
		MoveRegionToUserLocationAsync().SafeFireAndForget();
	}

	private async Task MoveRegionToUserLocationAsync()
	{
		var userLocation = await ViewModel.CheckAndGetUserLocation(showErrors: true);
		if (userLocation != null)
		{
			// The camera's midpoint and radius are computed from the user location and the charge
			// locations.
			var cameraRegion = MapHelper.CalculateMapLoading(userLocation, ViewModel.ChargeLocations);
			
			Map.MoveMapToLocation(
				new Microsoft.Maui.Devices.Sensors.Location(cameraRegion.MidPointLat, cameraRegion.MidPointLong),
				cameraRegion.Radius);
		}
	}

	private void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (e.CurrentSelection.FirstOrDefault() is not ChargeLocation selectedItem) return;
		// Clearing the selection lets the same item be picked again. The change it fires carries
		// no selection, so the pattern check above returns early.
		CollectionView.SelectedItem = null;
		SearchEntry.Text = "";
		ViewModel.SetSelectedChargeLocation(selectedItem);
	}
}
