/*
 * Runs the popup where the user reports a vehicle's current mileage. Prepare takes the vehicle id
 * and fills in the earlier readings from the gateway's cache. SubmitMileage validates the entry,
 * rounds it and sends it. Close hands the outcome to the caller through ResultCompletionSource.
 * The result is 0 unless an update succeeded, because _result is set only on success, and a
 * success also broadcasts a dashboard-refresh message. Prepare has to run before a submit, since
 * it supplies the vehicle id the update is sent for.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Attributes;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public sealed partial class UpdateMileagePopupViewModel : ViewModelFormBase<Guid, double>
{
    private readonly IGatewayService _gatewayService;
    private readonly IMessenger _messenger;

    /// <summary>
    /// Set by Prepare; it is Guid.Empty until then.
    /// </summary>
    private Guid _vehicleId;
    /// <summary>
    /// Value handed back when the popup closes; it stays 0 after a cancel.
    /// </summary>
    private double _result;

    [ObservableProperty] private double? _placeholderMileage;
    [ObservableProperty] private double? _previousMileage;
    [ObservableProperty] private DateTime? _previousMileageDate;
    [ObservableProperty] private double? _previousServiceMileage;
    /// <summary>
    /// The attribute is given the name of PreviousServiceMileage and is checked when SubmitMileage
    /// calls ValidateAllProperties.
    /// </summary>
    [ObservableProperty, ValidMileageEntry(nameof(PreviousServiceMileage))]private double? _mileageEntry;

    public UpdateMileagePopupViewModel(INavigationService navigationService, IPreferences preferences, IGatewayService gatewayService, IMessenger messenger) : base(navigationService, preferences)
    {
        _gatewayService = gatewayService;
        _messenger = messenger;
    }
    
    public override void Prepare(Guid vehicleId)
    {
        _vehicleId = vehicleId;

        //Grab the vehicle data from cache as an optimization
        var purchase = _gatewayService.GetCachedVehiclePurchase(_vehicleId);

        // The null-conditional chains leave all three fields null when the cache has no purchase
        // for this id.
        PreviousServiceMileage = purchase?.Servicing?.LastServiceMileage;
        PreviousMileage = purchase?.ReportedMileage;
        PreviousMileageDate = purchase?.ReportedMileageDate;

        //This is required to mitigate an issue with the control border width not populating on initial render)
        PlaceholderMileage = PreviousMileage == null || PreviousMileage == 0 ? null : PreviousMileage;
    }
    
    [RelayCommand]
    private async Task SubmitMileage(ITextInput entry)
    {
        //Validate the mileage entered
        ValidateAllProperties();

        //If validation failed, don't progress
        if(HasErrors)
        {
            return;
        }

        //Check internet and return to launch page if lost connection
        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        IsBusy = true;

        // Rounds to a whole number with halves going up. For example, 12345.5 becomes 12346 and
        // 12345.4 becomes 12345.
        double mileage = Math.Round((double)MileageEntry!, MidpointRounding.AwayFromZero);

        await entry.HideKeyboardAsync();

        // IsBusy is already true during this call, so the view can show progress while it waits.
        Status response = await _gatewayService.UpdateMileage(_vehicleId, mileage);

        if (response.Success)
        {
            _result = mileage;
            // The refresh message is sent before Close, so the caller's result is completed only
            // after listeners have been notified.
            RefreshDashboard();
            await Close();
        }
        else
        {
            // On failure the popup stays open with the entry intact, so the user can try again.
            await NavigationService.ShowErrorPopup("Update mileage", "Sorry, we could not update your mileage at this time, please try again later.");
        }

        // Reset after both the success path and the failure path.
        IsBusy = false;
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await Close();
    }

    private async Task Close()
    {
        await NavigationService.ClosePopupAsync();
        // Completes the caller's pending result only after the popup has closed, with 0 unless a
        // submit succeeded.
        ResultCompletionSource.TrySetResult(_result);
    }

    /// <summary>
    /// Public. Within this class it is called only after a successful update.
    /// </summary>
    public void RefreshDashboard()
    {
        _messenger.Send(new UpdateDashboardMessage(true));
    }
}
