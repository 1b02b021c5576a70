/*
 * Builds the "My products" screen state for one vehicle. Prepare loads the cached vehicle
 * purchase, splits its products into an active group and an available group, and resets the tab
 * selection to Active. GetProducts sets the product arrays, empty flags and Available badge count
 * together, so they stay consistent. Tapping a product runs ShowProduct, which picks a detail
 * screen by product type and passes either the cached purchase or, for service plans, a parameter
 * object built from it. Prepare must run first, since ShowProduct does nothing while _vehicle is
 * null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.ProductsService;
using CustomerApp.ViewModels.Products;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class MyProductsViewModel : ViewModelBase<Guid>
{
    private readonly IGatewayService _gatewayService;
    private readonly IProductsService _productsService;
    private readonly IConfigService _configService;
    private readonly IAnalyticsService _analyticsService;

    private Guid _vehicleId;
    /// <summary>
    /// Stays null until Prepare runs, and ShowProduct returns early while it is.
    /// </summary>
    private Purchase? _vehicle;

    [ObservableProperty] private VehicleDetails? _vehicleDetails;

    [ObservableProperty] private MyProductsTab[]? _tabs;

    [ObservableProperty] private ProductGroup[] _activeProducts = Array.Empty<ProductGroup>();

    [ObservableProperty] private ProductGroup[] _availableProducts = Array.Empty<ProductGroup>();

    [ObservableProperty] private int _availableProductsCount;
    [ObservableProperty] private bool _availableProductsTabSelected;
    [ObservableProperty] private bool _activeProductsEmpty;
    [ObservableProperty] private bool _availableProductsEmpty;

    public MyProductsViewModel(INavigationService navigationService,
        IConfigService configService,
        IPreferences preferences,
        IGatewayService gatewayService,
        IProductsService productsService, IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _gatewayService = gatewayService;
        _productsService = productsService;
        _configService = configService;
        Title = "My products";
        // AvailableProductsCount is still 0 here, so the Available badge starts at 0 and is only
        // updated later through Tabs[1] in GetProducts.
        _tabs = new[]
        {
            new MyProductsTab(0, "Active", 0),
            new MyProductsTab(1, "Available", AvailableProductsCount)
        };
        _analyticsService = analyticsService;
    }

    public override void Prepare(Guid vehicleId)
    {
        _vehicleId = vehicleId;
        _vehicle = _gatewayService.GetCachedVehiclePurchase(_vehicleId);
        VehicleDetails = new VehicleDetails(_vehicle);
        // With a null purchase GetProducts returns at once, so the arrays stay empty and both
        // empty flags stay false.
        GetProducts(_vehicle);
        ActiveProductsSelected();
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("MyProducts");
    }

    private void GetProducts(Purchase? vehiclePurchase)
    {
        if (vehiclePurchase == null)
        {
            return;
        }

        // Active products are looked up by each add-on's Name, available ones by the raw
        // AvailableAddons entries. Either list is null when the purchase has none, and that null
        // goes to GetProducts unchanged.
        var activeProductIds = vehiclePurchase.AddOns?.Select(x => x.Name).ToList();
        var availableProductIds = vehiclePurchase.AvailableAddons?.ToList();

        var activeProduct = _productsService.GetProducts(activeProductIds);
        var availableProducts = _productsService.GetProducts(availableProductIds);

        // Each array holds at most one group, so an empty lookup gives an empty array rather than
        // a group with no items.
        ActiveProducts = activeProduct.Any() ? new[] { new ProductGroup("My products", activeProduct) } : Array.Empty<ProductGroup>();
        AvailableProducts = availableProducts.Any() ? new[] { new ProductGroup("Other products", availableProducts) } : Array.Empty<ProductGroup>();

        ActiveProductsEmpty = activeProduct.Count == 0;
        AvailableProductsEmpty = availableProducts.Count == 0;

        // For example, 3 available products give one "Other products" group,
        // AvailableProductsCount 3 and a badge of 3 on the Available tab.
        AvailableProductsCount = availableProducts.Count;
        // Index 1 is the Available tab created in the constructor, which is also why Tabs is
        // treated as non-null.
        Tabs![1].NumUnread = AvailableProductsCount;
    }

    [RelayCommand]
    private async Task ShowProduct(object productObject)
    {
        if (productObject is not Product product || _vehicle is null)
        {
            return;
        }

        // Product types not listed here match no case, so tapping them does nothing.
        switch (product.ProductType)
        {
            case ProductType.ServicePlan:
                // Only the first booking for the registration is taken, and any booking at all
                // turns service booking off below.
                var booking = _gatewayService.GetServiceBookings(_vehicle.DisplayRegistration).FirstOrDefault();

                // The service plan is matched by the add-on name "Service-Plan". If it is found,
                // it sets HasActiveServicePlan and supplies the purchase date.
                var servicePlanAddOn = _vehicle.AddOns?.FirstOrDefault(d => d.Name == "Service-Plan");

                var parameters = new ServicingPlanParameters
                {
                    ServicingDueDate = _vehicle.Servicing.DueDate,
                    ServicePlanPurchaseDate = servicePlanAddOn?.PurchaseDate,
                    VehicleInfo = new CustomerApp.Models.User.VehicleInfo
                    {
                        Id = _vehicle.VehicleId,
                        Make = _vehicle.Details.Make,
                        Model = _vehicle.Details.Model,
                        DisplayRegistration = _vehicle.DisplayRegistration
                    },
                    HasActiveServicePlan = servicePlanAddOn != null
                };

                var serviceBookingEnabled = await _configService.GetBoolAsync("book_service_enabled");
                // Booking is offered only when the config flag is true and no booking exists. For
                // example, the flag true with an existing booking gives false.
                parameters.ServiceBookingEnabled = serviceBookingEnabled && booking == null;

                await NavigationService.NavigateToAsync<MyServicePlanViewModel, ServicingPlanParameters>(parameters);
                break;
            case ProductType.Tracker:
                await NavigationService.NavigateToAsync<MyTrackerViewModel, Purchase>(_vehicle);
                break;
            case ProductType.VehicleShortfallInsurance:
                await NavigationService.NavigateToAsync<MyVehicleShortfallInsuranceViewModel, Purchase>(_vehicle);
                break;
            case ProductType.AutocareWarranty:
                await NavigationService.NavigateToAsync<AutocareWarrantyViewModel, Purchase>(_vehicle);
                break;
            case ProductType.ProtectCarCare:
                await NavigationService.NavigateToAsync<MyProtectPlanViewModel, Purchase>(_vehicle);
                break;
            case ProductType.AftercareWarranty:
                await NavigationService.NavigateToAsync<AftercareWarrantyViewModel, Purchase>(_vehicle);
                break;
            case ProductType.DranoroSupport:
                // This screen receives only the vehicle id, as a nullable Guid, instead of the
                // whole purchase.
                await NavigationService.NavigateToAsync<DranoroViewModel, Guid?>(_vehicle.VehicleId);
                break;
        }
    }

    [RelayCommand]
    private void ActiveProductsSelected()
    {
        // The tab commands only flip this flag, and the view chooses which list to show from it.
        AvailableProductsTabSelected = false;
    }

    [RelayCommand]
    private void AvailableProductsSelected()
    {
        AvailableProductsTabSelected = true;
    }
}
