/*
 * Shows a car's last reported mileage and its date on a dashboard card, and opens the mileage
 * update screen for it; SetupMileage stores the vehicle id that the command later passes on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Dashboard;

public sealed partial class MileageCardViewModel : BaseCardViewModel
{
    private readonly INavigationService _navigationService;

    private Guid _vehicleId;

    [ObservableProperty]
    private string? _reportedMileage;

    [ObservableProperty]
    private DateTime? _reportedMileageDate;

    public MileageCardViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    public void SetupMileage(Purchase car)
    {
        _vehicleId = car.VehicleId;
        // Format n0 groups the digits and drops decimals, so 12345 reads as 12,345 where the
        // culture uses commas.
        ReportedMileage = $"{car.ReportedMileage:n0}";
        ReportedMileageDate = car.ReportedMileageDate;
    }

    [RelayCommand]
    public async Task UpdateMileage() => await _navigationService.NavigateToAsync<UpdateMileageViewModel, Guid>(_vehicleId);
}
