// Sets a car's private registration: confirmed in a popup, then sent through the gateway.
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public sealed partial class UpdateRegistrationViewModel : ViewModelFormBase<Guid>
{
    private readonly IGatewayService _gatewayService;
    private readonly IMessenger _messenger;
    private Guid _vehicleId;

    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    [Required(ErrorMessage = "Please enter your registration")]
    private string? _registration;

    public UpdateRegistrationViewModel(INavigationService navigationService, IPreferences preferences, IGatewayService gatewayService, IMessenger messenger)
        : base(navigationService, preferences)
    {
        _gatewayService = gatewayService;
        _messenger = messenger;
        Title = "Update registration";
    }

    public override void Prepare(Guid vehicleId)
    {
        _vehicleId = vehicleId;
        VehicleDetails = _gatewayService.GetVehicleDetails(vehicleId);
    }

    [RelayCommand]
    private async Task Submit()
    {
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

        var registration = VehicleRegistrationHelper.FormatRegistration(Registration);
        if (!await NavigationService.NavigateToPopupAsync<RegistrationConfirmViewModel, string, bool>(registration))
        {
            return;
        }

        IsBusy = true;
        if ((await _gatewayService.UpdateRegistration(_vehicleId, registration.Replace(" ", string.Empty))).Success)
        {
            _messenger.Send(new UpdateDashboardMessage(true));
            await NavigationService.PopAsync();
            await NavigationService.ShowSnackbar("Registration updated", SnackbarType.Success);
        }
        else
        {
            await NavigationService.ShowErrorPopup("Update registration", "Sorry, we could not update your registration at this time, please try again later.");
        }

        IsBusy = false;
    }
}
