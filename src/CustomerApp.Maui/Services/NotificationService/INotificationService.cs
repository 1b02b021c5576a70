// Contract of NotificationService, read off its implementation's public members.
using CustomerApp.Models;

namespace CustomerApp.Services.NotificationService;

public interface INotificationService
{
    void RegisterForNotifications();
    bool AreNotificationPermissionsEnabled();
    void ReceivedNotification();
    Task<bool> HandleNotification(int notificationId, Dictionary<string, string> data, bool fromPushNotification = false);
    Task<List<Notification>> GetNotifications(bool isConnected, bool shouldRefresh = false);
    Task<bool> DeleteAllNotificationsAsync();
    Task<bool> DeleteNotificationAsync(int notificationId);
    Task<int> GetUnreadNotificationCount();
    Task<Result<string>> UpsertAzureNotificationHubInstallationAsync();
    Task<Status> UpdateNotificationSettingsAsync(int settingType, bool pushEnabled, int reminderDuration);
    Task<Result<NotificationSettingsResponse>> GetNotificationSettingsAsync();
}
