// Contract of AnalyticsService, read off its implementation's public members.

namespace CustomerApp.Services.AnalyticsService;

public interface IAnalyticsService
{
    void TrackException(Exception exception);
    void TrackException(Exception exception, Dictionary<string, string> properties);
    void LogAppEvent(string action);
    void LogAppEvent(string action, Dictionary<object, object> parameters);
    void LogScreenView(string className);
    void RefreshAnalyticsSettings();
}
