/*
 * Creates the app from the shared MAUI builder, then on startup takes preferences and analytics
 * services from the resolver. It gives the install a lasting analytics identifier, starts App
 * Center crash reporting, and passes the identifier to Firebase Analytics with collection enabled
 * before the analytics service refreshes its settings. Unhandled exceptions raised through the
 * Android runtime are then reported to App Center.
 */
#nullable enable
using Android.App;
using Android.Runtime;
using CustomerApp.Services.AnalyticsService;
using Firebase.Analytics;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;
using Exception = System.Exception;

namespace CustomerApp;

[Application]
public class MainApplication : MauiApplication
{
    private IPreferences? _preferences;
    private IAnalyticsService? _analyticsService;
    public MainApplication(nint handle, JniHandleOwnership ownership) : base(handle, ownership) { }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

    public static MainActivity? MainActivityInstance { get; set; }

    public override void OnCreate()
    {
        base.OnCreate();

        // The resolver must already hold a provider here, or ServiceProvider throws.
        _preferences = Resolver.ServiceProvider.GetRequiredService<IPreferences>();
        _analyticsService = Resolver.ServiceProvider.GetRequiredService<IAnalyticsService>();

        // A new GUID is made on every launch but stored only on the first; later launches read the
        // stored one, so Firebase keeps the same user ID.
        var analyticsId = Guid.NewGuid().ToString();

        if (!_preferences.ContainsKey("AnalyticsId"))
            _preferences.Set("AnalyticsId", analyticsId);
        else
            analyticsId = _preferences.Get("AnalyticsId", string.Empty);

        AppCenter.Start("YOUR_APP_CENTER_SECRET", typeof(Crashes));

        FirebaseAnalytics analyticsInstance = FirebaseAnalytics.GetInstance(this);
        analyticsInstance.SetUserId(analyticsId);
        analyticsInstance.SetAnalyticsCollectionEnabled(true);
        _analyticsService.RefreshAnalyticsSettings();

        AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
    }

    private void AndroidEnvironment_UnhandledExceptionRaiser(object? sender, RaiseThrowableEventArgs e)
    {
        Exception exception = e.Exception;
        // Source may be null, so an empty string replaces it; manufacturer and model are joined by
        // a space.
        var properties = new Dictionary<string, string>()
        {
            { "CallerName", exception.Source ?? string.Empty },
            { "Client", DeviceInfo.Manufacturer + " " + DeviceInfo.Model },
            { "Exception", exception.ToString() },
        };
        Crashes.TrackError(exception, properties);
    }
}
