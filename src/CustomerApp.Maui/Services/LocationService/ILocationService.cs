// Contract of LocationService, read off its implementation's public members.

namespace CustomerApp.Services.LocationService;

public interface ILocationService
{
    Task<Location?> GetCurrentLocation(bool ask = false);
    bool IsLocationEnabledInOS();
    bool IsLocationPermissionGranted();
}
