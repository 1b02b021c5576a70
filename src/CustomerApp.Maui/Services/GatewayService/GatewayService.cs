/*
 * Wraps the remote API calls for a customer's vehicles and bookings and keeps the results in a
 * shared data cache. The dashboard is cached under one key. MOT data is cached under one key per
 * registration, and these MOT entries are deleted whenever the dashboard is fetched again.
 * Booking, purchase and branch lookups that do not await anything read only from the cache, so
 * they return empty or null until the dashboard has been loaded. Write operations go through the
 * base class request helper. Most of them log an analytics event, and a mileage update also clears
 * the vehicle's valuation cache.
 */
using CustomerApp.Cache;
using CustomerApp.Constants;
using CustomerApp.Enums;
using CustomerApp.Extensions;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Models.Requests;
using CustomerApp.Models.User;
using Refit;
using CustomerApp.Services.ValuationService;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.Services.AuthenticationService;

namespace CustomerApp.Services.GatewayService;

public class GatewayService : BaseApiService, IGatewayService
{
    private readonly IDataCache _dataCache;
    private readonly IValuationService _valuationService;

    public GatewayService(IAuthenticationService authenticationService, IAnalyticsService analyticsService, 
        IDataCache dataCache, IValuationService valuationService) : base(authenticationService, analyticsService)
    {
        _dataCache = dataCache;
        _valuationService = valuationService;
    }

    public async ValueTask<Result<DashboardData?>> GetDashboard(bool forceRefresh = true)
    {
        const string key = "DASHBOARD_DATA";
        
        // A non-null cached value ends the method here without a network call; the forceRefresh
        // flag is passed to the cache to decide whether a cached value is offered.
        var data = _dataCache.GetCacheIfAvailable<DashboardData?>(key, forceRefresh);
        
        switch (data)
        {
            case not null:
                return data; // Implicit cast to Result<DashboardData?> will occur
        }

        // Runs only when the dashboard is about to be fetched remotely, so MOT entries do not
        // outlive the dashboard they were loaded alongside.
        ClearMotHistoryCacheData();
        
        var result = await RemoteRequestAsync<DashboardData>(() => Api.GetDashboard());

        switch (result.Success)
        {
            case true:
                // Only successful results are cached, with the thirty-day expiry; a failed result
                // is returned without touching the cache.
                _dataCache.SetData(key, result.Value, CacheConstants.ThirtyDayExpiry);
                return result;
            default:
                return result;
        }
    }

    public async Task<MotData?> GetMot(string registration, bool forceRefresh = true, CancellationToken? cancellationToken = default)
    {
        // One cache entry per registration, for example "MOT_DATA_AB12CDE". The shared "MOT_DATA"
        // prefix is what ClearMotHistoryCacheData matches on.
        var key = $"MOT_DATA_{registration}";

        var data = _dataCache.GetCacheIfAvailable<MotData?>(key, forceRefresh);

        if (data != null)
        {
            return data;
        }
        
        // A null token is replaced by the default token, which never cancels.
        var result = await RemoteRequestAsync<MotData?>(() => Api.GetMot(registration), true, cancellationToken ?? default);

        if (result.Success)
        {
            AnalyticsService.LogAppEvent("FetchMOTSuccess");
            _dataCache.SetData(key, result.Value, CacheConstants.ThirtyDayExpiry);
            return result.Value;
        }
        
        // A cancelled request returns null without logging. Any other failure logs the no-record
        // event before returning null.
        if (result.ErrorType == ApiErrorType.Cancelled)
        {
            return null;
        }

        AnalyticsService.LogAppEvent("FetchMOTNoRecord");
        return null;
    }

    public async Task<Purchase?> GetVehiclePurchase(Guid vehicleId, bool forceRefresh = false)
    {
        // Here forceRefresh defaults to false, unlike GetDashboard, so a cached dashboard is
        // preferred.
        var dashboard = await GetDashboard(forceRefresh);
        return dashboard.Value?.Purchases.FirstOrDefault(p => p.VehicleId == vehicleId);
    }

    public Booking[] GetMotBookings(string? displayRegistration)
    {
        // Reads the cache only and never calls the API. It returns an empty array when no
        // dashboard is cached.
        var dashboard = _dataCache.GetData<DashboardData>("DASHBOARD_DATA");
        // Keeps booked entries whose registration matches exactly and whose type is MOT or
        // service-and-MOT. GetServiceBookings applies the same filter to service and valet types.
        return dashboard?.Bookings
                   .Where(b => b.RegistrationNumber == displayRegistration &&
                               b.ServiceType is ServiceType.Mot or ServiceType.ServiceAndMot &&
                               b.Status is BookingStatus.Booked)
                   .ToArray() ?? Array.Empty<Booking>();
    }

    public Booking[] GetServiceBookings(string? displayRegistration)
    {
        var dashboard = _dataCache.GetData<DashboardData>("DASHBOARD_DATA");
        return dashboard?.Bookings
                   .Where(b => b.RegistrationNumber == displayRegistration &&
                               b.ServiceType is ServiceType.Service or ServiceType.Valet &&
                               b.Status is BookingStatus.Booked)
                   .ToArray() ?? Array.Empty<Booking>();
    }


    public async Task<Status> AddAService(Guid vehicleId, DateTime date, string? mileage, VehicleServiceHistorySource source)
    {
        var addAServiceRequest = new AddAServicePayload(vehicleId, date, mileage, source.GetDescription());
        
        var result = await RemoteRequestAsync(() => Api.AddAService(addAServiceRequest));
        // The success event is logged after every call, whatever the result.
        AnalyticsService.LogAppEvent("UpdateVehicleServicingSuccess");
        return result;
    }
    
    public async Task<Status> UpdateRegistration(Guid vehicleId, string registration)
    {
        // The registration is upper-cased with the invariant culture before sending, for example
        // "ab12cde" becomes "AB12CDE".
        var updateRegistrationRequest = new UpdateRegistrationPayload(vehicleId, registration.ToUpperInvariant());

        var result = await RemoteRequestAsync(() => Api.UpdateRegistration(updateRegistrationRequest));
        AnalyticsService.LogAppEvent(result.Success
            ? "PrivateRegistrationUpdateSuccess"
            : "PrivateRegistrationEnteredInvalid");
        
        return result;
    }

    public async Task<Status> UpdateMileage(Guid vehicleId, double mileage)
    {
        var mileageRequest = new MileagePayload() { Mileage = mileage, VehicleId = vehicleId };
        
        var result = await RemoteRequestAsync(() => Api.UpdateMileage(mileageRequest));
        
        if (result.Success)
        {
            // Clears the valuation cached for this vehicle once the server has accepted the new
            // mileage.
            _valuationService.DeleteValuationCache(vehicleId);
            AnalyticsService.LogAppEvent("UpdateVehicleMileageSuccess");
        }

        return result;
    }

    public async Task<Status> MarkFinanceComplete(FinanceCompletePayload financeCompletePayload)
    {
        var result = await RemoteRequestAsync(() => Api.MarkFinanceComplete(financeCompletePayload));
        AnalyticsService.LogAppEvent("MarkFinancePaidSuccess");
        return result;
    }

    public async Task<Status> ArchiveVehicle(int orderId)
    {
        // The archive request always names "mobile" as its source.
        var request = new ArchiveVehiclePayload { SmoOrderId = orderId, Source = "mobile" };

        var result = await RemoteRequestAsync(() => Api.ArchiveVehicle(request));
        AnalyticsService.LogAppEvent("ArchiveVehicle");
        return result;
    }

    public async Task<Status> UpdateTaxReminderDate(Guid vehicleId, DateTime? reminderDate)
    {
        var request = new UpdateTaxReminderDatePayload(vehicleId, reminderDate);

        var result = await RemoteRequestAsync(() => Api.UpdateTaxReminderDate(request));
        AnalyticsService.LogAppEvent("UpdateTaxRenewalDateSuccess");
        return result;
    }

    public async Task<Status> UpdateInsuranceReminderDate(Guid vehicleId, DateTime? reminderDate)
    {
        var request = new UpdateInsuranceReminderDatePayload(vehicleId, reminderDate);

        var result = await RemoteRequestAsync(() => Api.UpdateInsuranceReminderDate(request));
        AnalyticsService.LogAppEvent("UpdateInsuranceRenewalDateSuccess");
        return result;
    }

    public async Task<Result<ImageSearchResponse?>> SubmitImageRegistrationSearch(string encodedImage)
    {
        var request = new ImageRegPayload { ImageData = encodedImage };
        return await RemoteRequestAsync(() => Api.ImageRegistrationSearch(request), false);
    }

    public async Task<Status> SelectGift(double orderId, int giftId)
    {
        var payload = new GiftSelectionPayload() { GiftSelectionItemId = giftId, SmoOrderId = orderId };
        
        var result = await RemoteRequestAsync(() => Api.SelectGift(payload));

        if (result.Success)
        {
            AnalyticsService.LogAppEvent("RedeemWelcomeGift");
        }

        return result;
    }

    public async Task<bool> DoesVehicleExist(Guid vehicleId, bool forceRefresh)
    {
        var dashboardResult = await GetDashboard(forceRefresh);
        // Returns false when no dashboard could be obtained, as well as when no purchase has this
        // vehicle id.
        return dashboardResult.Value != null && dashboardResult.Value.Purchases.Select(x => x.VehicleId).Contains(vehicleId);
    }
    
    public VehicleDetails? GetVehicleDetails(Guid vehicleId)
    {
        var dashboard = _dataCache.GetData<DashboardData>("DASHBOARD_DATA");
        var purchase = dashboard?.Purchases.FirstOrDefault(p => p.VehicleId == vehicleId);
        // A VehicleDetails is built even when no cached purchase matches, in which case it
        // receives null.
        return new VehicleDetails(purchase);
    }
    
    public Purchase? GetCachedVehiclePurchase(Guid vehicleId)
    {
        var dashboard = _dataCache.GetData<DashboardData>("DASHBOARD_DATA");

        if (dashboard is null)
        {
            return null;
        }
        
        return dashboard.Purchases.FirstOrDefault(p => p.VehicleId == vehicleId);
    }
    

    public Purchase[] GetElectricVehicles()
    {
        var dashboard = _dataCache.GetData<DashboardData>("DASHBOARD_DATA");

        // Returns every purchase in the cached dashboard, or an empty array when nothing is
        // cached.
        return dashboard?.Purchases.ToArray() ?? Array.Empty<Purchase>();
    }
    
    private void ClearMotHistoryCacheData()
    {
        var cacheKeys = _dataCache.GetCacheKeys();
        
        // Deletes every cache entry whose key begins with "MOT_DATA", including all
        // per-registration entries written by GetMot.
        foreach (var cacheKey in cacheKeys.Where(c => c.StartsWith("MOT_DATA")))
        {
            _dataCache.DeleteData(cacheKey);
        }
    }

    public Branch[]? GetCachedBranchesData()
    {
        return _dataCache.GetData<Branch[]>("BRANCHES_DATA");
    }
}
