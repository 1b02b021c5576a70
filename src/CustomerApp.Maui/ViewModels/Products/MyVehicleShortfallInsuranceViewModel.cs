/*
 * Backs the vehicle shortfall insurance screen for one purchase. Prepare stores the purchase and
 * its display details, the view logs a screen view when it appears, and a command opens the
 * documents page in the in-app browser. The title and the benefit text are fixed and do not depend
 * on the purchase.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Constants;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Products;

public partial class MyVehicleShortfallInsuranceViewModel : ViewModelBase, IViewModel<Purchase>
{
    private readonly IAnalyticsService _analyticsService;
        
    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    private Purchase? _vehicle;
        
    public MyVehicleShortfallInsuranceViewModel(INavigationService navigationService, IPreferences preferences, IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        Title = "My Vehicle Shortfall Insurance";
        _analyticsService = analyticsService;
    }

    /// <summary>
    /// A new array is returned on each read.
    /// </summary>
    public IEnumerable<string> Benefits => new[]
    {
        "Covers Insurance excess",
        "Where the finance to purchase your vehicle is arranged by SelneVo, the policy will pay the Shortfall between the motor insurer’s settlement and the greater of the Cost and the amount required to settle the finance."
    };

    public void Prepare(Purchase vehicle)
    {
        Vehicle = vehicle;
        VehicleDetails = new VehicleDetails(vehicle);
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("ProductsVSI");
    }

    /// <summary>
    /// The documents address is fixed in code rather than read from config, unlike the service plan
    /// terms.
    /// </summary>
    [RelayCommand]
    public async Task ShowDocuments() => await NavigationService.OpenInternalBrowser("https://www.selnevo.com/");
}
