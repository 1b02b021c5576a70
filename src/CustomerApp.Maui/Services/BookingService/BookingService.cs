/*
 * Runs the in-app "book a service" flow for a purchased vehicle. It checks for internet, asks the
 * user for the current mileage through a popup, logs an analytics event, and opens a web view at a
 * URL read from remote config. The form data sent with the web view holds the registration,
 * mileage and purchase branch. The Guid overload first resolves the vehicle from the gateway's
 * cache and then runs the same flow.
 */
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.ReviewService;
using CustomerApp.ViewModels;
using Microsoft.Maui.Networking;

namespace CustomerApp.Services.BookingService;

public sealed class BookingService : IBookingService
{
    private readonly INavigationService _navigationService;
    private readonly IConnectivity _connectivity;
    private readonly IConfigService _configService;
    private readonly IGatewayService _gatewayService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IReviewService _reviewService;
    
    public BookingService(
        INavigationService navigationService,
        IConnectivity connectivity,
        IConfigService configService,
        IGatewayService gatewayService,
        IAnalyticsService analyticsService,
        IReviewService reviewService)
    {
        _navigationService = navigationService;
        _connectivity = connectivity;
        _configService = configService;
        _gatewayService = gatewayService;
        _analyticsService = analyticsService;
        _reviewService = reviewService;
    }
    
    public async Task BookAService(Purchase vehicle)
    {
        // Any state other than full internet access, including constrained or unknown access,
        // shows the connection-error popup and books nothing.
        if (_connectivity.NetworkAccess is not NetworkAccess.Internet)
        {
            await _navigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }
        
        var mileage =
            await _navigationService
                .NavigateToPopupAsync<UpdateMileagePopupViewModel, Guid, double>(vehicle.VehicleId)
                .ConfigureAwait(false);

        // A mileage of zero from the popup ends the flow here, so no analytics event, web view or
        // review interaction happens.
        if (mileage == 0)
        {
            return;
        }

        _analyticsService.LogAppEvent("VehicleMileageServiceBooking");
        
        // These keys travel to the booking web page through CustomWebviewModel, so renaming one
        // changes what the page receives.
        var customData = new Dictionary<string, object>
        {
            {"vehicleRegistration", vehicle.DisplayRegistration },
            {"vehicleMileage", mileage},
            {"purchaseBranch", vehicle.BranchId}
        };
        
        var configBookService = await _configService.GetStringAsync("book_service_url");
        var customWebviewModel= new CustomWebviewModel
        {
            CustomData = customData,
            Url = configBookService,
            Title = "Book A Service",
        };
        await _navigationService.NavigateToAsync<CustomWebviewViewModel, CustomWebviewModel>(customWebviewModel);
        
        // This runs only after the navigation call has returned, so it counts toward the review
        // prompt only once the booking page was actually opened.
        _reviewService.IncrementInteraction();
    }
    
    public async Task BookAService(Guid vehicleId)
    {
        // If the vehicle is not in the cache, the call does nothing: there is no error and no
        // popup.
        var vehicle = _gatewayService.GetCachedVehiclePurchase(vehicleId);
        if (vehicle is not null)
        {
            await BookAService(vehicle).ConfigureAwait(false);
        }
    }
}
