/*
 * Drives a form that records a vehicle service, either added freely or confirmed from a booking
 * prompt. Prepare must run first: it stores the vehicle id and loads the last service mileage and
 * date that the validation attributes compare against. Submit validates, then AddService posts to
 * the gateway, broadcasts a dashboard refresh and completes the awaited result with true. Leaving
 * the view any other way completes it with false.
 */
#region
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Attributes;
using CustomerApp.Enums;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
#endregion

namespace CustomerApp.ViewModels;

public partial class AddAServiceViewModel : ViewModelFormBase<AddAService, bool>
{
    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    /// <summary>
    /// The attribute checks this value against PreviousMileage, so PreviousMileage has to be set in
    /// Prepare before validation runs.
    /// </summary>
    [ObservableProperty]
    [ValidMileageEntry(nameof(PreviousMileage), IsAddAService = true)]
    private double? _mileage;

    /// <summary>
    /// The attribute also rejects dates earlier than PreviousMileageDate. Prepare replaces the
    /// UtcNow default with the supplied date or the current time.
    /// </summary>
    [ObservableProperty]
    [RequiredDateInThePast(DateCompareProp = nameof(PreviousMileageDate), DateCompareError = "Date of service cannot be earlier than previous service date")]
    private DateTime _dateOfService = DateTime.UtcNow;

    /// <summary>
    /// These defaults match the AddService case. A service type that matches neither switch case
    /// leaves the texts unchanged and leaves Source at its default enum value.
    /// </summary>
    [ObservableProperty]
    private string _heading = "Add a new service";

    [ObservableProperty]
    private string _description = "Tell us about your recent service and we’ll add it to your service history.";

    [ObservableProperty]
    private double? _previousMileage;
    
    [ObservableProperty]
    private DateTime? _previousMileageDate;

    [ObservableProperty]
    private VehicleServiceHistorySource _source;

    private Guid _vehicleId;
    private readonly IGatewayService _gatewayService;
    private readonly IMessenger _messenger;
    private readonly IConnectivity _connectivityService;

    public UpdateDashboardMessage Message { get; set; }

    public AddAServiceViewModel(INavigationService navigationService, IPreferences preferences, IGatewayService gatewayService, IMessenger messenger, IConnectivity connectivityService) : base(navigationService, preferences)
    {
        _gatewayService = gatewayService;
        _messenger = messenger;
        _connectivityService = connectivityService;
        Title = "Add a service";
    }

    public override void Prepare(AddAService serviceData)
    {
        _vehicleId = serviceData.VehicleId;
        DateOfService = serviceData.ServiceDate ?? DateTime.UtcNow;

        // Both previous values are null when no purchase is cached or when the purchase has no
        // servicing data.
        Purchase? purchase = _gatewayService.GetCachedVehiclePurchase(_vehicleId);
        PreviousMileage = purchase?.Servicing?.LastServiceMileage;
        PreviousMileageDate = purchase?.Servicing?.LastServiceDate;

        VehicleDetails = new VehicleDetails(purchase);

        switch (serviceData.ServiceType)
        {
            case AddServiceType.AddService:
                Title = "Add a service";
                Heading = "Add a new service";
                Description = "Tell us about your recent service and we’ll add it to your service history.";
                Source = VehicleServiceHistorySource.Mobile;
                break;
            case AddServiceType.ConfirmService:
                Title = "Your service details";
                Heading = "Confirm your details";
                Description = "Tell us about your recent service to ensure your records are up-to-date.";
                Source = VehicleServiceHistorySource.BookingPrompt;
                break;
        }
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        // Releases a caller awaiting the result with false when the user leaves without a
        // successful save. After a success the task is already complete, so it is left alone.
        if (!ResultCompletionSource.Task.IsCompleted)
        {
            ResultCompletionSource.TrySetResult(false);
        }
    }

    [RelayCommand]
    private async Task Submit()
    {
        // Validate returns true when errors exist, so any failing field stops the submit here.
        if (Validate())
        {
            return;
        }

        await AddService();
    }

    public async Task AddService()
    {
        if (_connectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        IsBusy = true;
        // Rounds to a whole number with halves going away from zero, so 12345.5 becomes 12346 and
        // 12345.4 becomes 12345, before the value is sent as text.
        double submitMileage = Math.Round(Mileage.Value, MidpointRounding.AwayFromZero);
        // Only the date part of DateOfService is sent, which drops the time of day.
        Status response = await _gatewayService.AddAService(_vehicleId, DateOfService.Date, submitMileage.ToString(), Source);
        if (response.Success)
        {
            Message = _messenger.Send(new UpdateDashboardMessage(true));
            // The result is completed before the page pops, so ViewDisappeared finds it complete
            // and skips setting false.
            ResultCompletionSource.TrySetResult(true);

            await NavigationService.PopAsync();
        }
        else
        {
            await NavigationService.ShowErrorPopup("Add a service", "Sorry, we could not update your service record at this time, please try again later.");
        }
        IsBusy = false;
    }

    private bool Validate()
    {
        ValidateAllProperties();
        if (HasErrors)
        {
            return true;
        }

        return false;
    }
}
