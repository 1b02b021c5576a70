/*
 * Keeps a cached list of branches up to date, refetching from the API at most once per configured
 * number of days and only over Wi-Fi. The time of the last successful fetch is kept in
 * preferences, and the data itself is stored in the data cache under "BRANCHES_DATA". When a fetch
 * is skipped for lack of a suitable network and the cache is empty, a branch list bundled in the
 * app package is loaded instead. GetCachedBranchesInfo reads that same cache key.
 */
using CustomerApp.Cache;
using CustomerApp.Constants;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.ConfigService;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApp.Services.BranchService;

public class BranchService : BaseApiService, IBranchService
{
    private readonly IConfigService _configService;
    private readonly IConnectivity _connectivityService;
    private readonly IDataCache _dataCache;
    private readonly IPreferences _preferences;

    public BranchService(
        IAuthenticationService authenticationService,
        IAnalyticsService analyticsService,
        IConfigService configService, 
        IConnectivity connectivityService,
        IDataCache dataCache, 
        IPreferences preferences) 
        : base(authenticationService, analyticsService)
    {
        _connectivityService = connectivityService;
        _configService = configService;
        _dataCache = dataCache;
        _preferences = preferences;
    }

    public async Task RefreshBranchesData(CancellationToken? cancellationToken = default)
    {
        // The result is compared against whole days elapsed. For example, with a value of 7, a
        // fetch made 7 days and 23 hours ago counts as 7 days and is skipped, while one made 8
        // days ago triggers a refresh.
        double frequencyDays = await _configService.GetNumberAsync("branches_update_frequency");

        // On first run the key is missing and default(DateTime) is returned. Since that is year 1,
        // the elapsed days far exceed any frequency and a refresh is attempted.
        var lastUpdatedDate = _preferences.Get("BranchesLastUpdatedDate", default(DateTime));

        if ((DateTime.UtcNow - lastUpdatedDate).Days <= frequencyDays)
        {
            return;
        }

        var profiles = _connectivityService.ConnectionProfiles;

        // Both internet access and a Wi-Fi profile are required. A cellular-only connection takes
        // the fallback path, which leaves the timestamp alone, so the refresh is tried again on
        // the next call.
        if (_connectivityService.NetworkAccess != NetworkAccess.Internet
            || !profiles.Contains(ConnectionProfile.WiFi))
        {
            await SetLocalBranchesIfCacheEmpty();
            return;
        }

        var response = await RemoteRequestAsync(
            Api.GetBranches, 
            false, 
            cancellationToken ?? CancellationToken.None)
            .ConfigureAwait(false);

        // The timestamp is written only on success. A failed request therefore leaves the previous
        // date in place and a later call retries.
        if (response is { Success: true, Value: not null })
        {
            _preferences.Set("BranchesLastUpdatedDate", DateTime.UtcNow);
            _dataCache.SetData("BRANCHES_DATA", response.Value, CacheConstants.OneYearExpiry);
        }
    }

    private async Task SetLocalBranchesIfCacheEmpty()
    {
        var branches = GetCachedBranchesInfo();
        // An empty cached array counts as empty too, so an empty result from the bundled file is
        // reread on every fallback.
        if (branches is null || branches.Count() == 0)
        {
            await using var stream = await FileSystem.OpenAppPackageFileAsync("branches.json");
            // This lenient number handling lets the bundled JSON hold numbers as quoted strings or
            // as NaN/Infinity literals, and property names are matched regardless of case.
            var options = new JsonSerializerOptions
            {
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
                                 | JsonNumberHandling.AllowReadingFromString
                                 | JsonNumberHandling.WriteAsString,
                PropertyNameCaseInsensitive = true
            };

            // If the file deserializes to null, an empty array is cached instead.
            Branch[] deserializedBranches = JsonSerializer.Deserialize<Branch[]>(stream, options) ?? Array.Empty<Branch>();
            _dataCache.SetData("BRANCHES_DATA", deserializedBranches!, CacheConstants.OneYearExpiry);
        }
    }

    public Branch[]? GetCachedBranchesInfo()
    {
        // Passes false for the force-refresh flag and returns whatever the cache yields for the
        // key, which may be null.
        return _dataCache.GetCacheIfAvailable<Branch[]>("BRANCHES_DATA", false);
    }
}
