/*
 * Lets the user enter a new mileage for one vehicle and submits it through the gateway service.
 * Prepare fills the previous readings from the cached vehicle purchase and stores the vehicle id
 * that SubmitMileage later sends. A successful submit refreshes the dashboard by message, records
 * a true result and pops the page. When the view disappears, the result task is completed with
 * that flag, which is false unless a submit succeeded.
 */
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Attributes;
using CustomerApp.Enums;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.ReviewService;
using Microsoft.Maui;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class UpdateMileageViewModel : ViewModelFormBase<Guid, bool>
{
    readonly IGatewayService _gatewayService;
    readonly IMessenger _messenger;
    readonly IReviewService _reviewService;

    Guid _vehicleId;
    /// <summary>
    /// Stays false until an update succeeds and is read only when the view disappears.
    /// </summary>
    bool _updateMileageResult;

    [ObservableProperty]
    VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    double? _placeholderMileage;

    [ObservableProperty]
    double? _previousMileage;

    [ObservableProperty]
    DateTime? _previousMileageDate;

    [ObservableProperty]
    double? _previousServiceMileage;

    [ObservableProperty]
    [ValidMileageEntry(nameof(PreviousServiceMileage))]
    double? _mileageEntry;

    public UpdateMileageViewModel(
        INavigationService navigationService,
        IGatewayService gatewayService,
        IPreferences preferences,
        IMessenger messenger,
        IReviewService reviewService)
        : base(navigationService, preferences)
    {
        _gatewayService = gatewayService;
        _messenger = messenger;
        Title = "Update mileage";
        _reviewService = reviewService;
    }

    public override void Prepare(Guid vehicleId)
    {
        _vehicleId = vehicleId;

        var purchase = _gatewayService.GetCachedVehiclePurchase(_vehicleId);
        VehicleDetails = new VehicleDetails(purchase);

        PreviousServiceMileage = purchase?.Servicing?.LastServiceMileage;
		PreviousMileage = purchase?.ReportedMileage;
		PreviousMileageDate = purchase?.ReportedMileageDate;
        // A reported mileage of zero becomes null, so no placeholder is shown; for example 0 gives
        // null, while 12000 stays 12000.
        PlaceholderMileage = PreviousMileage == default(double) ? default(double?) : PreviousMileage;
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        // The guard keeps an already completed result from being set again.
        if (!ResultCompletionSource.Task.IsCompleted)
        {
            ResultCompletionSource.TrySetResult(_updateMileageResult);
        }
    }

    [RelayCommand]
    public async Task SubmitMileage(ITextInput entry)
    {
        // Validation runs before the connectivity check, so invalid input never opens the
        // connection popup.
        ValidateAllProperties();
        if (HasErrors)
        {
            return;
        }

		if (!IsConnected)
		{
			await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
			return;
		}
		
		IsBusy = true;

        // Rounds to a whole number, halves away from zero; 12345.5 becomes 12346. This relies on
        // MileageEntry having a value once validation passes.
        var mileage = Math.Round(MileageEntry!.Value, MidpointRounding.AwayFromZero);
		await entry.HideKeyboardAsync();

        if ((await _gatewayService.UpdateMileage(_vehicleId, mileage)).Success)
        {
            RefreshDashboard();
            // Set before PopAsync so that a result completed when the view disappears reports
            // success.
            _updateMileageResult = true;
            await NavigationService.PopAsync();
            await NavigationService.ShowSnackbar("Mileage updated", SnackbarType.Success);
            _reviewService.IncrementInteraction();
        }
        else
        {
            await NavigationService.ShowErrorPopup("Update mileage", "Sorry, we could not update your mileage at this time, please try again later.");
        }

        IsBusy = false;
    }

    /// <summary>
    /// Sends the dashboard update message with true to any registered recipients.
    /// </summary>
    public void RefreshDashboard() => _messenger.Send(new UpdateDashboardMessage(true));
}
