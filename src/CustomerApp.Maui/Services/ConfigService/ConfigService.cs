/*
 * Reads remote configuration values from Firebase Remote Config and decides whether the signed-in
 * user is a beta tester. Construction fixes the minimum fetch interval and installs local
 * defaults. Each getter then tries to fetch and activate fresh values before reading one. Fetches
 * run only with internet access. Failures are reported to AppCenter and swallowed, so reads fall
 * back to the last activated values or the defaults.
 */
using System.Text.Json;
using Firebase;
using Firebase.RemoteConfig;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Networking;
using CustomerApp.Constants;
using CustomerApp.Services.SecurityService;
using NetworkAccess = Microsoft.Maui.Networking.NetworkAccess;

namespace CustomerApp.Services.ConfigService;

public class ConfigService : IConfigService
{
    private readonly ISecurityService _securityService;
    private readonly IConnectivity _connectivity;
    /// <summary>
    /// Bound to the default Firebase app when the service is created; every getter reads from this
    /// instance.
    /// </summary>
    private readonly FirebaseRemoteConfig _remoteConfig = FirebaseRemoteConfig.GetInstance(FirebaseApp.Instance);

    public ConfigService(ISecurityService securityService, IConnectivity connectivity)
    {
        _connectivity = connectivity;
        _securityService = securityService;
        // Applies the fetch interval and defaults as part of construction, before any getter can
        // run.
        InitialSetup();
    }

    private async Task FetchAndActivateAsync()
    {
        if (IsConnected)
        {
            try
            {
                await _remoteConfig.FetchAsync();
                _remoteConfig.Activate();
            }
            catch (Exception ex)
            {
                // The failure is recorded with its message and inner exception as properties and
                // not rethrown, so callers still get a value.
                var properties = new Dictionary<string, string>
                {
                    { "Error Message", ex.Message },
                    { "InnerException", ex.InnerException?.ToString() ?? string.Empty }
                };

                Crashes.TrackError(
                    new Exception("Remote Config Fetch unsuccessful - see details for more information"),
                    properties);
            }
        }
    }
    
    public async Task<string> GetStringAsync(string key)
    {
        await FetchAndActivateAsync();
        
        return _remoteConfig.GetString(key);
    }

    public string GetString(string key)
    {
        // Starts the fetch in the background without waiting for it, so the value returned is the
        // one already active; a fetched update only shows on a later read.
        Task.Run(FetchAndActivateAsync);
        
        return _remoteConfig.GetString(key);
    }

    public async Task<double> GetNumberAsync(string key)
    {
        await FetchAndActivateAsync();
        
        return _remoteConfig.GetDouble(key);
    }

    public async Task<bool> GetBoolAsync(string key)
    {
        await FetchAndActivateAsync();
        
        return _remoteConfig.GetBoolean(key);
    }

    private bool IsConnected => _connectivity.NetworkAccess == NetworkAccess.Internet;
    
    private void InitialSetup()
    {
        var configSettings = new FirebaseRemoteConfigSettings.Builder()
            .SetMinimumFetchIntervalInSeconds(ConfigConstants.FetchInterval)
            .Build();
            
        // The Firebase binding takes a map of Java objects, so each key and value is turned into a
        // string and wrapped as a Java string.
        var defaults = new Dictionary<string, Java.Lang.Object>();
        foreach (var (key, value) in ConfigConstants.ConfigDefaults)
        {
            defaults.Add(key.ToString()!, new Java.Lang.String(value.ToString()!));
        }
            
        _remoteConfig.SetConfigSettingsAsync(configSettings);
        _remoteConfig.SetDefaultsAsync(defaults);
    }

    public bool IsBetaTester()
    {
        var emailAddress = _securityService.GetEmailAddress();

        // The value is expected to be a JSON array of email strings.
        var betaTesters = GetString("beta_testers");

        if (string.IsNullOrEmpty(emailAddress) || string.IsNullOrEmpty(betaTesters))
        {
            return false;
        }

        try
        {
            var beta = JsonSerializer.Deserialize<List<string>>(betaTesters);

            if (beta is not null)
            {
                // Matches whole strings with the default string equality, so the address must
                // equal an entry exactly, including case.
                return beta.Contains(emailAddress);
            }
        }
        catch (Exception)
        {
            // ignored
        }
        
        // Reached when either value is missing, the JSON is malformed, or it deserializes to null.
        return false;
    }
}
