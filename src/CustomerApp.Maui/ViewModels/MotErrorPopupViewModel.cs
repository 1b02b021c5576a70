/*
 * Backs a popup about a vehicle's MOT error. Prepare stores the vehicle Id and loads that
 * vehicle's details from the gateway for binding. The commands either close the popup, or close it
 * and open the registration update for the same vehicle.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class MotErrorPopupViewModel : ViewModelBase, IViewModel<Guid>
{
    private readonly IGatewayService _gatewayService;
    private Guid _vehicleId;

    public MotErrorPopupViewModel(INavigationService navigationService, IPreferences preferences, IGatewayService gatewayService) : base(navigationService, preferences)
    {
        _gatewayService = gatewayService;
    }

    [ObservableProperty] private VehicleDetails? _vehicleDetails;
    public void Prepare(Guid vehicleId)
    {
        _vehicleId = vehicleId;
        // Loaded synchronously while preparing. The property is nullable, so the view has to
        // handle details that are absent.
        VehicleDetails = _gatewayService.GetVehicleDetails(_vehicleId);
    }
    
    [RelayCommand]
    private async Task UpdateRegistration()
    {
        // The popup is closed before navigating. The Id stored by Prepare is then passed on, so
        // Prepare must have run before this command.
        await NavigationService.ClosePopupAsync();
        await NavigationService.NavigateToAsync<UpdateRegistrationViewModel, Guid>(_vehicleId);
    }
    
    [RelayCommand]
    private async Task Cancel()
    {
        await NavigationService.ClosePopupAsync();
    }
}
