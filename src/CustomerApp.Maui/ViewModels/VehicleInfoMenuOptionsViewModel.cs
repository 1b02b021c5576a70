/*
 * Drives a popup menu of actions for one vehicle. Prepare stores the vehicle id, and each action
 * command first closes the popup and then navigates to its own page with that id.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;
using System;

namespace CustomerApp.ViewModels
{
    public sealed partial class VehicleInfoMenuOptionsViewModel : ViewModelBase, IViewModel<Guid>
    {
        [ObservableProperty]
        private Guid _vehicleId;

        public VehicleInfoMenuOptionsViewModel(INavigationService navigationService, IPreferences preferences) : base(
            navigationService, preferences)
        {
        }

        public void Prepare(Guid parameter)
        {
            VehicleId = parameter;
        }

        [RelayCommand]
        private async Task CloseTapped()
        {
            await NavigationService.ClosePopupAsync();
        }

        [RelayCommand]
        public async Task EditVehicleRegistration()
        {
            // The popup close is awaited before navigating, so the new page does not open while
            // the popup is still showing. The archive and sales-agreement commands follow the same
            // order.
            await CloseTapped();
            await NavigationService.NavigateToAsync<UpdateRegistrationViewModel, Guid>(VehicleId);
        }

        [RelayCommand]
        public async Task ArchiveVehicle()
        {
            await CloseTapped();
            await NavigationService.NavigateToAsync<ArchiveVehicleViewModel,Guid>(VehicleId);
        }
        
        [RelayCommand]
        public async Task ShowSalesAgreement()
        {
            await CloseTapped();
            await NavigationService.NavigateToAsync<SalesAgreementViewModel, Guid>(VehicleId);
        }
    }
}
