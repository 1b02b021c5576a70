/*
 * Returns the device's current location on Android, logs each outcome to analytics and can warn
 * the user. GetCurrentLocation first checks the OS location switch through IsLocationEnabledInOS.
 * It then asks for a best-accuracy fix with a ten-second timeout. Failures are caught and logged,
 * so callers get null rather than an exception. IsLocationPermissionGranted is a separate check
 * that the location path does not call.
 */
using Android.Content;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using CustomerApp.Extensions;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.Services.LocationService;

public class LocationService : ILocationService
{
    private readonly IAnalyticsService _analyticsService;
    private readonly INavigationService _navigationService;

    public LocationService(IAnalyticsService analyticsService, INavigationService navigationService)
    {
        _analyticsService = analyticsService;
        _navigationService = navigationService;
    }

    public async Task<Location?> GetCurrentLocation(bool showErrors = false)
    {
        Location? userLocation = null;
        
        try
        {
            // Throwing here sends a disabled OS setting into the same catch as the platform's own
            // FeatureNotEnabledException, so both cases log LocationDisabledOnOS.
            if (!IsLocationEnabledInOS()) throw new FeatureNotEnabledException();

            var req = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10));
            
            userLocation = await Geolocation.Default.GetLocationAsync(req);

            // Both events are logged only on a non-null fix, so a null result from the platform
            // logs nothing.
            if (userLocation != null)
            {
                _analyticsService.LogAppEvent("LocationEnabledOnOS");
                _analyticsService.LogAppEvent("LocationPermissionsGranted");
            }
        }
        catch (FeatureNotEnabledException fneEx)
        {
            if (showErrors)
            {
                await _navigationService.ShowWarningPopup("We can't get your location", "Please enable location services from your device settings.");
            }
            _analyticsService.LogAppEvent("LocationDisabledOnOS");
            _analyticsService.TrackException(fneEx);
        }
        catch (PermissionException pEx)
        {
            if (showErrors)
            {
                // A denied permission shows the same popup text as a disabled setting.
                await _navigationService.ShowWarningPopup("We can't get your location", "Please enable location services from your device settings.");
            }
            _analyticsService.LogAppEvent("LocationPermissionsDenied");
            _analyticsService.TrackException(pEx);
        }
        catch (Exception ex)
        {
            // Any other failure is tracked with no popup, even when showErrors is true, and the
            // method returns null.
            _analyticsService.TrackException(ex);
        }

        return userLocation;
    }

    public bool IsLocationEnabledInOS()
    {
        try
        {
            var locationManager = Android.App.Application.Context.GetSystemService(Context.LocationService) as Android.Locations.LocationManager;
            
            if (locationManager != null)
            {
#pragma warning disable CA1416
                // Android 9 (API 28) and later have one combined switch. Older versions count
                // location as on if either the GPS or the network provider is enabled.
                return OperatingSystem.IsAndroidVersionAtLeast(28)
                    ? locationManager.IsLocationEnabled
                    : locationManager.IsProviderEnabled(Android.Locations.LocationManager.GpsProvider) ||
                      locationManager.IsProviderEnabled(Android.Locations.LocationManager.NetworkProvider);
#pragma warning restore CA1416
            }
        }
        catch
        {
            // Any failure reading the system service counts as disabled, and so does a null
            // manager below.
            return false;
        }

        return false;
    }

    public bool IsLocationPermissionGranted()
    {
        // Either coarse or fine permission is enough to return true.
        return ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted
               || ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted;
    }
}
