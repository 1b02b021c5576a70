/*
 * Backs a confirmation popup for archiving a vehicle. Prepare fills the displayed registration and
 * details from a Purchase. Both commands close the popup and then report the choice as a bool
 * through the base class's ResultCompletionSource.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Models.Dashboard;
using CustomerApp.Models;
using CustomerApp.Helpers;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public partial class ConfirmArchiveVehicleViewModel : ViewModelBase<Purchase, bool>
{
    ///<inheritdoc/>
    public ConfirmArchiveVehicleViewModel(INavigationService navigationService, Microsoft.Maui.Storage.IPreferences preferences) 
        : base(navigationService, preferences)
    {
    }
    
    public override void Prepare(Purchase vehicle)
    {
        _purchase = vehicle;
        // The registration is built from DisplayRegistration with a single space as the separator,
        // and is used for display.
        Registration = VehicleRegistrationHelper.FormatRegistration(vehicle.DisplayRegistration, " ");
        VehicleDetails = new VehicleDetails(vehicle);
    }

    private Purchase _purchase;

    [ObservableProperty]
    private VehicleDetails? vehicleDetails;

    [ObservableProperty]
    private string? registration;
    
    [ObservableProperty]
    private bool canCloseOnBackgroundTap;
    
    [RelayCommand]
    public async Task ArchiveVehicle()
    {
        // True signals that archiving was confirmed, while CloseConfirmationPopup reports false.
        await Close(true);
    }
    
    [RelayCommand]
    public async Task CloseConfirmationPopup()
    {
        await Close(false);
    }
    
    private readonly TaskCompletionSource<bool> _resultCompletionSource = new();

    /// <summary>
    /// The popup closes before the result is set, so an awaiting caller resumes only once the popup
    /// is gone. TrySetResult ignores later calls, so the first press decides.
    /// </summary>
    private async Task Close(bool output)
    {
        await NavigationService.ClosePopupAsync();

        ResultCompletionSource.TrySetResult(output);
    }
}
