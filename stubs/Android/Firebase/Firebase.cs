// Stand-in for the Xamarin.Firebase bindings: Analytics (events kept in a list), Remote Config (defaults, or values fetched from the server stand-in), Installations, Cloud Messaging (the registration token).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; } = new();
    }
}

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics _instance = new();
        readonly List<string> _events = new();

        public static FirebaseAnalytics GetInstance(Context context) => _instance;

        public static class Event
        {
            public const string ScreenView = "screen_view";
        }

        public string UserId { get; private set; }
        public bool CollectionEnabled { get; private set; } = true;

        public IReadOnlyList<string> Events { get { lock (_events) return _events.ToList(); } }

        public void LogEvent(string name, Bundle parameters)
        {
            if (!CollectionEnabled) return;
            var p = parameters == null ? "" : string.Concat(parameters.KeySet().Select(k => $" {k}={parameters.Get(k)}"));
            lock (_events) _events.Add(name + p);
        }

        public void SetUserId(string id) => UserId = id;
        public void SetAnalyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;
    }
}

namespace Firebase.Installations
{
    public sealed class FirebaseInstallations : Java.Lang.Object
    {
        public static FirebaseInstallations Instance { get; } = new();
        public string Id { get; private set; } = Guid.NewGuid().ToString("N");

        public Task Delete()
        {
            Id = Guid.NewGuid().ToString("N");
            return Task.CompletedTask;
        }
    }
}

namespace Firebase.RemoteConfig
{
    public sealed class FirebaseRemoteConfigSettings : Java.Lang.Object
    {
        FirebaseRemoteConfigSettings(long interval) => MinimumFetchIntervalInSeconds = interval;
        public long MinimumFetchIntervalInSeconds { get; }

        public sealed class Builder : Java.Lang.Object
        {
            long _interval = 43200;
            public Builder SetMinimumFetchIntervalInSeconds(long seconds) { _interval = seconds; return this; }
            public FirebaseRemoteConfigSettings Build() => new(_interval);
        }
    }

    public sealed class FirebaseRemoteConfig : Java.Lang.Object
    {
        static readonly FirebaseRemoteConfig _instance = new();
        static readonly HttpClient Http = new();
        readonly object _lock = new();
        Dictionary<string, string> _defaults = new(), _fetched, _active = new();
        DateTime _lastFetch = DateTime.MinValue;
        long _interval = 43200;

        public static FirebaseRemoteConfig GetInstance(FirebaseApp app) => _instance;

        public static string FetchPath { get; set; } = Environment.GetEnvironmentVariable("CUSTOMERAPP_REMOTE_CONFIG_PATH") ?? "/_stub/remoteconfig";

        public Task SetConfigSettingsAsync(FirebaseRemoteConfigSettings settings)
        {
            _interval = settings.MinimumFetchIntervalInSeconds;
            return Task.CompletedTask;
        }

        public Task SetDefaultsAsync(IDictionary<string, Java.Lang.Object> defaults)
        {
            lock (_lock) _defaults = defaults.ToDictionary(d => d.Key, d => d.Value?.ToString());
            return Task.CompletedTask;
        }

        public async Task FetchAsync()
        {
            var server = Environment.GetEnvironmentVariable("CUSTOMERAPP_SERVER");
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(FetchPath)) return;
            if (DateTime.UtcNow - _lastFetch < TimeSpan.FromSeconds(_interval)) return;
            var json = await Http.GetStringAsync(server.TrimEnd('/') + "/" + FetchPath.TrimStart('/'));
            var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json)
                .ToDictionary(v => v.Key, v => v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : v.Value.GetRawText());
            lock (_lock) { _fetched = values; _lastFetch = DateTime.UtcNow; }
        }

        public Task<bool> Activate()
        {
            lock (_lock)
            {
                if (_fetched == null) return Task.FromResult(false);
                _active = _fetched;
                _fetched = null;
                return Task.FromResult(true);
            }
        }

        string Value(string key)
        {
            lock (_lock) return _active.TryGetValue(key, out var v) || _defaults.TryGetValue(key, out v) ? v : null;
        }

        public string GetString(string key) => Value(key) ?? string.Empty;
        public bool GetBoolean(string key) => Value(key)?.ToLowerInvariant() is "true" or "1" or "yes" or "on";
        public double GetDouble(string key) => double.TryParse(Value(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
    }
}

namespace Firebase.Messaging
{
    /// <summary>Firebase Cloud Messaging's service base: the app's subclass (declared in its manifest) is handed the phone's registration token.</summary>
    public class FirebaseMessagingService : Android.Content.ContextWrapper
    {
        public virtual void OnNewToken(string token) { }

        /// <summary>What Google Play services does when the app starts: it hands a token for this installation to the app's messaging services.</summary>
        public static void IssueToken(System.Reflection.Assembly app)
        {
            foreach (var t in app.GetTypes().Where(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract))
                ((FirebaseMessagingService)Activator.CreateInstance(t)).OnNewToken("fcm-" + Installations.FirebaseInstallations.Instance.Id);
        }
    }
}
