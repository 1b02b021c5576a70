/*
 * Backs the protect plan screen for one purchase. Prepare stores the vehicle details and sets
 * HasAddon when the purchase has an add-on named exactly "Protect-Type", then picks the title from
 * that flag. When the view appears it logs a screen view. The constructor sets no title, so Title
 * keeps the base class value until Prepare runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.Telephony;

namespace CustomerApp.ViewModels.Products;

public sealed partial class MyProtectPlanViewModel : ViewModelBase, IViewModel<Purchase>
{
    private readonly IConfigService _configService;
    private readonly IGatewayService _gatewayService;
    private readonly IAnalyticsService _analyticsService;

    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    private bool _hasAddon;

    public MyProtectPlanViewModel(
        INavigationService navigationService, 
        IPreferences preferences,
        IConfigService configService,
        IGatewayService gatewayService,
        IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _configService = configService;
        _gatewayService = gatewayService;
        _analyticsService = analyticsService;
    }

    public void Prepare(Purchase vehicle)
    {
        VehicleDetails = new VehicleDetails(vehicle);

        // A null purchase or a null add-ons list gives false here, so the title falls back to the
        // general plan name.
        HasAddon = vehicle?.AddOns?.FirstOrDefault(a => a.Name == "Protect-Type") != null;

        Title = HasAddon ? "My Protect" : "Brightway Motors Protect";
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();

        _analyticsService.LogScreenView("ProductsMyProtect");
    }
}
