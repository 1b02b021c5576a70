/*
 * Lets the user pick one gift from the options passed to Prepare and confirms the choice with the
 * gateway for the stored order. Prepare clears earlier selection flags and builds a display name
 * from the vehicle's make and model. SelectionChanged keeps a single option flagged, and Submit
 * validates, checks connectivity, calls the gateway and pops the page on success. The caller
 * receives the outcome only when the view disappears, through ResultCompletionSource, and it is
 * null unless a selection succeeded.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Models.Gift;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class SelectGiftViewModel : ViewModelFormBase<GiftSelectionParameters, GiftSelectionResult>
{
    private readonly IGatewayService _gatewayService;

    [ObservableProperty]
    private List<GiftOption> _gifts = new();

    /// <summary>
    /// Required makes ValidateAllProperties flag a null selection, which Submit then reports with
    /// its own message instead of this one.
    /// </summary>
    [Required(ErrorMessage = "Please select an issue")]
    [ObservableProperty]
    private GiftOption _selectedItem;

    [ObservableProperty]
    private string _errorMessage;

    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    private bool _errorVisible;

    /// <summary>
    /// Stays null when Prepare receives no order id, and then Submit returns silently after
    /// validation.
    /// </summary>
    private double? _orderId;

    [ObservableProperty]
    private bool _hasVehicleDetails;

    /// <summary>
    /// Assigned only after a successful gateway call and handed to the caller when the view
    /// disappears.
    /// </summary>
    private GiftSelectionResult _giftResult;

    public SelectGiftViewModel(INavigationService navigationService,
        IPreferences preferences,
        IGatewayService gatewayService)
        : base(navigationService, preferences)
    {
        Title = "Claim your free gift";
        _gatewayService = gatewayService;
    }

    public override void Prepare(GiftSelectionParameters parameter)
    {
        Gifts = parameter.GiftOptions;
        if (Gifts != null)
        {
            foreach (var gift in Gifts)
            {
                gift.IsSelected = false;
            }
        }
        var vehicle = parameter.VehicleDetails;
        // Both make and model must be non-null; for example, make "Ford" and model "Fiesta" give
        // the display name "Ford Fiesta".
        HasVehicleDetails = vehicle?.Make != null && vehicle?.Model != null;
        if (HasVehicleDetails)
        {
            var name = vehicle?.Make + " " + vehicle?.Model;
            VehicleDetails = new VehicleDetails(null, name);

        }
        _orderId = parameter.OrderId;
    }

    [RelayCommand]
    private async Task Submit()
    {
        ValidateAllProperties();
        if (HasErrors)
        {
            ErrorVisible = true;
            ErrorMessage = "Please choose a free gift";
            return;
        }
        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }
        if (ErrorVisible)
        {
            ErrorVisible = false;
        }
        if (_orderId == null)
        {
            return;
        }
        // After validation SelectedItem is non-null, and the call expects the selected option to
        // carry an Id.
        var result = await _gatewayService.SelectGift(_orderId.Value, SelectedItem.Id.Value);
        if (result.Success)
        {
            _giftResult = new GiftSelectionResult { Result = result.Success, Message = "Your " + SelectedItem.Name + " will be available on collection of your new car." };
            await GoBackAsync();
        }
        else
        {
            await NavigationService.ShowErrorPopup("Something went wrong", "We were unable to confirm your gift selection, please try again.");
        }
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        // Completing the result here covers both the pop after a successful submit and any other
        // way of leaving the page; the check skips a source that is already completed.
        if (!ResultCompletionSource.Task.IsCompleted)
        {
            ResultCompletionSource.TrySetResult(_giftResult);
        }
    }

    [RelayCommand]
    private async Task GoBackAsync()
    {
        await NavigationService.PopAsync();
    }

    [RelayCommand]
    private async Task SelectionChanged(GiftOption selectedItem)
    {
        if (selectedItem == null)
        {
            return;
        }

        SelectedItem = selectedItem;
        SelectedItem.IsSelected = true;

        if (Gifts != null)
        {
            foreach (GiftOption item in Gifts)
            {
                // Options are matched by Id, so any option that shares the selected Id stays
                // flagged.
                if (item.Id != SelectedItem.Id)
                {
                    item.IsSelected = false;
                }
            }
        }

        await Task.CompletedTask;
    }
}
