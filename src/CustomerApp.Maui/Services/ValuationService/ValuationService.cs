// Quick valuations of a customer's car, cached per vehicle until the mileage changes.
using CustomerApp.Cache;
using CustomerApp.Constants;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.Services.AuthenticationService;

namespace CustomerApp.Services.ValuationService;

public interface IValuationService
{
    Task<ValuationResponse?> GetValuation(Guid vehicleId, string registration, int mileage);
    ValuationData? GetCachedValuation(Guid vehicleId);
    void DeleteValuationCache(Guid vehicleId);
}

public class ValuationService : BaseApiService, IValuationService
{
    private readonly IDataCache _dataCache;

    public ValuationService(IAuthenticationService authenticationService, IAnalyticsService analyticsService, IDataCache dataCache)
        : base(authenticationService, analyticsService)
    {
        _dataCache = dataCache;
    }

    public async Task<ValuationResponse?> GetValuation(Guid vehicleId, string registration, int mileage)
    {
        var result = await RemoteRequestAsync(() => Api.GetQuickValuation(new ValuationRequest { Registration = registration, Mileage = mileage }));
        if (result is { Success: true, Value.Result: not null })
        {
            _dataCache.SetData(Key(vehicleId), result.Value.Result, result.Value.Result.ValuationValidUntil is { } until ? until - DateTime.Now : CacheConstants.SevenDayExpiry);
        }

        return result.Value;
    }

    public ValuationData? GetCachedValuation(Guid vehicleId) => _dataCache.GetCacheIfAvailable<ValuationData>(Key(vehicleId), false);

    public void DeleteValuationCache(Guid vehicleId) => _dataCache.DeleteData(Key(vehicleId));

    private static string Key(Guid vehicleId) => $"{CacheConstants.ValuationDataKey}_{vehicleId}";
}
