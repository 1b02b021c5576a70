// Contract of AppLifecycleService, read off its implementation's public members.

namespace CustomerApp.Services.AppLifecycleService;

public interface IAppLifecycleService
{
    Task OnResume();
    Task OnStart();
}
