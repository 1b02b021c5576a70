// The dealer app's MAUI Application: its Resumed event and the start/resume refresh; the start page is set by the screens' part.
using CustomerApp.Services.AppLifecycleService;

namespace CustomerApp;

public partial class App : Application
{
    public static event EventHandler? Resumed;

    protected override void OnStart()
    {
        base.OnStart();
        _ = Resolver.Resolve<IAppLifecycleService>().OnStart();
    }

    protected override void OnResume()
    {
        base.OnResume();
        Resumed?.Invoke(this, EventArgs.Empty);
        _ = Resolver.Resolve<IAppLifecycleService>().OnResume();
    }
}
