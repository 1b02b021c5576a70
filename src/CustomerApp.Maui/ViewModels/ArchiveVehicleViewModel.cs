/*
 * Confirms removal of a vehicle by asking the user to retype its registration. Prepare stores the
 * vehicle id and shows its details, then InitialiseAsync fetches the purchase whose registration
 * the ConfirmReg attribute checks against. ConfirmArchive validates and asks for confirmation in a
 * popup. Only on a true answer does it archive the purchase's order through the gateway, refresh
 * the dashboard and pop the page.
 */
#region
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Attributes;
using CustomerApp.Messages;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Models;
#endregion

namespace CustomerApp.ViewModels;

public partial class ArchiveVehicleViewModel : ViewModelFormBase, IViewModel<Guid>
{
    private const string RemoveVehicleTitle = "Remove vehicle";
    private Purchase _purchase;
    private Guid _vehicleId;
    private readonly IGatewayService _gatewayService;
    private readonly IMessenger _messenger;

    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    [ConfirmReg(nameof(Registration))]
    private string? _confirmRegistration;

    public ArchiveVehicleViewModel(IGatewayService gatewayService, INavigationService navigationService, IPreferences preferences, IMessenger messenger) : base(navigationService, preferences)
    {
        Title = RemoveVehicleTitle;
        _gatewayService = gatewayService;
        _messenger = messenger;
    }

    public string? Registration { get; set; }

    public void Prepare(Guid vehicleId)
    {
        _vehicleId = vehicleId;

        VehicleDetails = _gatewayService.GetVehicleDetails(_vehicleId);
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();

        // Retrieve purchase and registration 
        _purchase = await _gatewayService.GetVehiclePurchase(_vehicleId, false);
        // Registration is null when no purchase is returned.
        Registration = _purchase?.DisplayRegistration;
    }

    [RelayCommand]
    public async Task ConfirmArchive()
    {
        ValidateAllProperties();

        if (HasErrors)
        {
            return;
        }

        // The popup receives the purchase and returns the user's choice; a false answer ends here
        // without any request.
        bool result = await NavigationService.NavigateToPopupAsync<ConfirmArchiveVehicleViewModel, Purchase, bool>(_purchase);
        if (result)
        {
            await ArchiveVehicle()
                .ConfigureAwait(false);
        }
    }

    private async Task ArchiveVehicle()
    {
        // Without a connection, this shows the error popup and sends nothing.
        if (IsConnected is false)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }
        IsBusy = true;

        Status response = await _gatewayService.ArchiveVehicle(_purchase.OrderId);
        if (response.Success)
        {
            // Tells dashboard listeners to refresh before leaving the page.
            _messenger.Send(new UpdateDashboardMessage(true));

            await NavigationService.PopAsync();
        }
        else
        {
            await NavigationService.ShowErrorPopup("Error removing vehicle", "There was a problem with removing the vehicle. Please try again later.");
        }

        IsBusy = false;
    }
}
