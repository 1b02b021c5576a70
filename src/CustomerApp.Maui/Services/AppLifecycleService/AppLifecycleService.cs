/*
 * Refreshes branch data whenever the app starts or resumes, by handing off to the branch service
 * with no cancellation. Both handlers do the same thing, so any staleness check lives inside
 * RefreshBranchesData.
 */
using CustomerApp.Services.BranchService;
using CustomerApp.Services.NotificationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.Services.AppLifecycleService;

public sealed class AppLifecycleService : IAppLifecycleService
{
    private readonly IBranchService _branchService;
    private readonly IPreferences _preferences;
    private readonly INotificationService _notificationService;
    
    public AppLifecycleService(
        IBranchService branchService,
        IPreferences preferences,
        INotificationService notificationService)
    {
        _branchService = branchService;
        _preferences = preferences;
        _notificationService = notificationService;
    }

    public async Task OnResume()
    {
        await _branchService.RefreshBranchesData(CancellationToken.None).ConfigureAwait(false);
    }

    public async Task OnStart()
    {
        await _branchService.RefreshBranchesData(CancellationToken.None).ConfigureAwait(false);
    }
}
