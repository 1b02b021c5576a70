// Compares the installed version with the configured latest one, and sends the customer to the store.
using CustomerApp.Constants;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.Services.UpdateService;

public interface IUpdateService
{
    Task<bool> HandleAppUpdate();
    Task LaunchAppStore();
}

public class UpdateService : IUpdateService
{
    private readonly IConfigService _configService;
    private readonly INavigationService _navigationService;

    public UpdateService(IConfigService configService, INavigationService navigationService)
    {
        _configService = configService;
        _navigationService = navigationService;
    }

    public async Task<bool> HandleAppUpdate()
    {
        var latest = await _configService.GetStringAsync(ConfigConstants.LatestAppVersionKey);
        if (Version.TryParse(latest, out var latestVersion) && Version.TryParse(AppInfo.VersionString, out var current) && current < latestVersion)
        {
            _navigationService.ShowForcedAppUpdate();
            return false;
        }

        return true;
    }

    public async Task LaunchAppStore()
    {
        if (!await Launcher.Default.TryOpenAsync(new Uri("market://details?id=com.selnevo.customer")))
        {
            await Launcher.Default.TryOpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.selnevo.customer"));
        }
    }
}
