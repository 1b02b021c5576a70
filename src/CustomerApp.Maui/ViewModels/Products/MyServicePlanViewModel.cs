/*
 * Backs the service plan screen for one vehicle, worded either for owners who already hold a plan
 * or for those who do not. Prepare copies the navigation parameters into bindable state. It also
 * keeps the vehicle id that the booking command needs later, so it must run before
 * BookServiceAsync. Each command logs an analytics event first. It then either hands off to the
 * booking service or opens the plan terms in the in-app browser, with the terms address read from
 * remote config.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Constants;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.BookingService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Products;

public sealed partial class MyServicePlanViewModel : ViewModelBase, IViewModel<ServicingPlanParameters>
{
    private readonly IBookingService _bookingService;
    private readonly IConfigService _configService;
    private readonly IAnalyticsService _analyticsService;
    /// <summary>
    /// Set only in Prepare, and passed to the booking service when a service is booked.
    /// </summary>
    private Guid _vehicleId;

    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    private DateTime? _servicePlanPurchaseDate;

    [ObservableProperty]
    private bool _hasAddon;

    [ObservableProperty]
    private bool _bookServiceVisible;

    [ObservableProperty] 
    private string _aboutHeading = "About Service & MOT plan";

    [ObservableProperty]
    public DateTime? _servicingDueDate;
        
    public MyServicePlanViewModel(INavigationService navigationService, IPreferences preferences, IBookingService bookingService, IAnalyticsService analyticsService, IConfigService configService) : base(navigationService, preferences)
    {
        _bookingService = bookingService;
        _analyticsService = analyticsService;
        _configService = configService;
    }

    /// <summary>
    /// A new array is built on each read, and the text never changes.
    /// </summary>
    public IEnumerable<string> ServicePlanFeatureList => new[]
    {
        "Your future servicing and MOT costs for the duration of the plan are secured at no further cost to you",
        "Can be used at any of our 150 Service departments nationwide",
        "It's protected against price changes***"
    };

    public void Prepare(ServicingPlanParameters parameters)
    {
        _vehicleId = parameters.VehicleInfo.Id;
        VehicleDetails = new VehicleDetails(parameters.VehicleInfo.DisplayRegistration, parameters.VehicleInfo.MakeAndModel);
        ServicingDueDate = parameters.ServicingDueDate;
        HasAddon = parameters.HasActiveServicePlan;
        // Booking is offered only when the vehicle has an active plan and the parameters enable
        // service booking.
        BookServiceVisible = HasAddon && parameters.ServiceBookingEnabled;

        // The title and the about heading both switch on whether a plan is active.
        Title = HasAddon ? "My Service Plan" : "Service Plan";
        AboutHeading = HasAddon ? "About your Service & MOT plan" : "About Service & MOT plan";
        ServicePlanPurchaseDate = parameters.ServicePlanPurchaseDate;
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("ProductsMyService");
    }

    [RelayCommand]
    public async Task BookServiceAsync()
    {
        _analyticsService.LogAppEvent("ServicePlanBookNow");
        // ConfigureAwait(false) lets the rest of the method run off the UI thread, and nothing
        // follows the call here.
        await _bookingService.BookAService(_vehicleId).ConfigureAwait(false);
           
    }

    [RelayCommand]
    public async Task ViewTerms()
    {
        _analyticsService.LogAppEvent("ProductFindOutMoreService-Plan");
        // The terms address is fetched by config key before the browser opens.
        await NavigationService.OpenInternalBrowser(await _configService.GetStringAsync("service_plan_terms"));
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();
    }
}
