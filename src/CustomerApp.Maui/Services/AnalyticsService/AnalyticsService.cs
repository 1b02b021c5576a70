/*
 * Sends crash reports to App Center and analytics events to Firebase on Android. Exceptions are
 * tracked with the caller, device model and full exception text added as properties. Event and
 * screen-view logging read two preference flags on each call. Nothing is sent unless
 * AnalyticsStatus is true, and every event carries the IsLoggedIn flag. RefreshAnalyticsSettings
 * pushes those preferences to Firebase, setting or clearing the user id and toggling collection.
 */
using Microsoft.AppCenter.Crashes;

namespace CustomerApp.Services.AnalyticsService;

public class AnalyticsService : IAnalyticsService
{
    private readonly IPreferences _preferences;

    /// <summary>
    /// Obtained from the Android application context during field initialisation, so it exists
    /// before the constructor body runs.
    /// </summary>
    private Firebase.Analytics.FirebaseAnalytics _firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(Android.App.Application.Context);
    
    public AnalyticsService(IPreferences preferences)
    {
        _preferences = preferences;
    }

    public void TrackException(Exception exception)
    {
        Dictionary<string, string> dictionary = new()
        {
            { "CallerName", exception.Source },
            {
                "Client", $"{DeviceInfo.Manufacturer} {DeviceInfo.Model}"
            },
            { "Exception", exception.ToString() }
        };
        Crashes.TrackError(exception, dictionary);
    }

    public void TrackException(Exception exception, Dictionary<string, string> properties)
    {
        // The caller's dictionary is modified in place, and Add throws if it already holds any of
        // these three keys.
        properties.Add("CallerName", exception.Source);
        properties.Add("Client", $"{DeviceInfo.Manufacturer} {DeviceInfo.Model}");
        properties.Add("Exception", exception.ToString());
        Crashes.TrackError(exception, properties);
    }

    private void LogEvent(string action, Dictionary<object, object> parameters)
    {
        var bundle = new Android.OS.Bundle();

        foreach (var param in parameters)
        {
            // Booleans keep their type in the bundle; every other value, numbers included, is
            // stored as its ToString form.
            if (param.Value is bool)
            {
                bundle.PutBoolean(param.Key.ToString(), (bool)param.Value);
            }
            else
            {
                bundle.PutString(param.Key.ToString(), param.Value.ToString());
            }
        }

        _firebaseAnalytics.LogEvent(action, bundle);
    }

    public void LogAppEvent(string action)
    {
        bool isLoggedIn = _preferences.Get("IsLoggedInKey", false);

        if (_preferences.Get("AnalyticsStatus", false))
        {
            var parameters = new Dictionary<object, object>
                {
                    {
                        "IsLoggedIn",
                        isLoggedIn
                    }
                };
            this.LogEvent(action, parameters);
        }
    }

    public void LogAppEvent(string action, Dictionary<object, object> parameters)
    {
        bool isLoggedIn = _preferences.Get("IsLoggedInKey", false);

        if (_preferences.Get("AnalyticsStatus", false))
        {
            // The caller's dictionary gains this key, and Add throws if it already has one.
            parameters.Add("IsLoggedIn", isLoggedIn);
            this.LogEvent(action, parameters);
        }
    }

    public void LogScreenView(string className)
    {
        bool isLoggedIn = _preferences.Get("IsLoggedInKey", false);

        if (_preferences.Get("AnalyticsStatus", false))
        {
            var parameters = new Dictionary<object, object>
            {
                {
                    "IsLoggedIn", isLoggedIn
                },
                {
                    "screen_name",
                    className
                },
            };
            this.LogEvent(Firebase.Analytics.FirebaseAnalytics.Event.ScreenView, parameters);
        }
    }

    public void RefreshAnalyticsSettings()
    {
        var analyticStatus = _preferences.Get<bool>("AnalyticsStatus", false);
        var isLoggedIn = _preferences.Get<bool>("IsLoggedInKey", false);

        if (isLoggedIn)
        {
            // An empty stored id leaves any earlier Firebase user id in place rather than clearing
            // it.
            var id = _preferences.Get("AnalyticsId", string.Empty);

            if (!string.IsNullOrEmpty(id))
            {
                _firebaseAnalytics.SetUserId(id);
            }
        }
        else
        {
            // null will clear any id values (For signout)
            _firebaseAnalytics.SetUserId(null);
        }

        // Runs in both branches, so collection follows AnalyticsStatus whatever the sign-in state.
        _firebaseAnalytics.SetAnalyticsCollectionEnabled(analyticStatus);
    }
}
