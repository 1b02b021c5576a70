/*
 * Manages Android push notifications for the signed-in customer: it asks for the notification
 * permission, registers the device with a notification hub, routes tapped notifications to in-app
 * screens, and keeps the notification list and unread count. Notification lists live in the data
 * cache under one key, while the sync time, unread count, device token and installation id live in
 * preferences, so several methods read and overwrite the same values. Remote calls go through the
 * inherited RemoteRequestAsync, and cache or preference changes are only made when the response
 * reports success. Logging out triggers removal of the hub installation through the handler
 * attached in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Cache;
using CustomerApp.Constants;
using CustomerApp.Enums;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.ViewModels;
using CustomerApp.ViewModels.Charge;
using CustomerApp.Views;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using DeviceInfo = Microsoft.Maui.Devices.DeviceInfo;

namespace CustomerApp.Services.NotificationService;

public class NotificationService : BaseApiService, INotificationService
{
    private readonly IDataCache _dataCache;
    private readonly IConfigService _configService;
    private readonly IMessenger _messenger;
    private readonly IGatewayService _gatewayService;
    private readonly IPreferences _preferences;
    private readonly INavigationService _navigationService;
    private readonly IAnalyticsService _analyticsService;
    /// <summary>
    /// Data-cache key for the whole locally held notification list; every list read, merge, delete
    /// and clear in this class goes through it.
    /// </summary>
    const string Key = "NOTIFICATION_DATA";

    /// <summary>
    /// Does nothing if the main activity is not yet available.
    /// </summary>
    public void RegisterForNotifications()
    {
        if (MainApplication.MainActivityInstance is { } mainActivity)
        {
            var permissionRequestState = ContextCompat.CheckSelfPermission(mainActivity, "android.permission.POST_NOTIFICATIONS");

            // This preference is only read here, so once another part of the app sets it, the
            // permission dialog is not shown again, even if the permission is still denied.
            var hasAskedNotificationsInThePast = _preferences.Get("NotificationsPermissionsAsked", false);

            // The request code 104 identifies this request in the activity's permission result
            // callback. Registration with the hub happens on the other branch, so on a first
            // request it is left to whatever handles that callback.
            if (permissionRequestState != Permission.Granted && !hasAskedNotificationsInThePast)
            {
                ActivityCompat.RequestPermissions(mainActivity,
                    new[] { Android.Manifest.Permission.PostNotifications }, 104);
            }
            else
            {
                // Fire-and-forget: failures are reported to the analytics exception tracker and
                // not to the caller.
                UpsertAzureNotificationHubInstallationAsync().SafeFireAndForget(AnalyticsService.TrackException);
            }
        }
    }
    
    /// <summary>
    /// Checks whether the system allows this app to show notifications, whether disabled by
    /// permission or by the user in settings; it does not look at the server-side settings.
    /// </summary>
    public bool AreNotificationPermissionsEnabled()
    {
        var notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
        return notificationManager.AreNotificationsEnabled();
    }

    /// <summary>
    /// Subscribes to LoggedOut so that signing out removes this device's hub installation.
    /// </summary>
    public NotificationService(INavigationService navigationService,
        IDataCache dataCache,
        IAuthenticationService authenticationService,
        IPreferences preferences,
        IConfigService configService,
        IAnalyticsService analyticsService,
        IMessenger messenger,
        IGatewayService gatewayService)
        : base(authenticationService, analyticsService)
    {
        _navigationService = navigationService;
        _preferences = preferences;
        _dataCache = dataCache;
        _configService = configService;
        _messenger = messenger;
        _gatewayService = gatewayService;
        _analyticsService = analyticsService;
        authenticationService.LoggedOut += HandleLoggedOut;
    }
        
    /// <summary>
    /// Refreshes the bell icon on the visible page when it is inside the tabbed shell's navigation
    /// stack, then broadcasts NotificationArrivedMessage. A failure during the refresh is only
    /// tracked, so the message is still sent.
    /// </summary>
    public void ReceivedNotification()
    {
        try
        {
            if (Application.Current?.MainPage is MainTabbedPage tabbedPage && tabbedPage.CurrentPage is NavigationPage { CurrentPage: BasePage page })
            {
                page.RefreshNotificationIcon();
            }
        }
        catch (Exception ex)
        {
            _analyticsService.TrackException(ex);
        }
            
        _messenger.Send(new NotificationArrivedMessage(true));
    }
    
    /// <summary>
    /// Returns false only when a vehicle-bound action names a vehicle that does not exist or has no
    /// parsable id. Every other path, including a missing action, an unknown action and a caught
    /// exception, returns true.
    /// </summary>
    public async Task<bool> HandleNotification(int notificationId, Dictionary<string, string> data, bool fromPushNotification)
    {
        try
        {
            // The copy makes key lookups case-insensitive, so "Action" or "VEHICLEID" match, but
            // the action value itself is still matched case-sensitively by the switch below.
            var actionData = new Dictionary<string, string>(data, StringComparer.OrdinalIgnoreCase);
            if (actionData.TryGetValue("action", out var action))
            {
                var analyticsLabel = new Dictionary<object, object>
                {
                    { "notificationType", action }
                };
                _analyticsService.LogAppEvent(fromPushNotification ? "NotificationAppLaunchClick" : "NotificationMyRemindersClick", analyticsLabel);

                var vehicleId = Guid.Empty;
                var doesVehicleExist = false;
                // A missing or malformed vehicleId fails the parse, leaving doesVehicleExist
                // false, so every vehicle-bound case below navigates nowhere and returns false.
                if (Guid.TryParse(
                        actionData.GetValueOrDefault("vehicleId") ?? string.Empty,
                        out vehicleId))
                {
                    doesVehicleExist = await _gatewayService.DoesVehicleExist(vehicleId, fromPushNotification);
                }

                // When notification is launched, mark as read
                if (notificationId > 0)
                {
                    // Runs without awaiting and with no exception handler, so navigation does not
                    // wait on the read call. Ids of zero or less are skipped.
                    SetNotificationAsReadAsync(notificationId).SafeFireAndForget();
                }

                if (doesVehicleExist)
                {
                    // Modal pages are cleared before any vehicle-bound navigation, so the target
                    // opens from the underlying page rather than on top of a modal.
                    await _navigationService.PopAllModalPages();
                }

                // Vehicle cases navigate through the My Car tab and then send
                // UpdateCurrentVehicleMessage so the selected vehicle matches the opened screen.
                // For example, action "Finance" with an existing vehicle opens MyFinanceViewModel
                // for that id and returns true.
                switch (action)
                {
                    case "Servicing":
                        if (doesVehicleExist)
                        {
                            var canBookService = await _configService.GetBoolAsync("book_service_enabled");
                            var pageData = new ServicePageData(vehicleId, canBookService);
                            await _navigationService.NavigateToViaMyCarAsync<ServicingViewModel, ServicePageData>(
                                pageData);
                            _messenger.Send(new UpdateCurrentVehicleMessage(vehicleId));
                        }

                        return doesVehicleExist;
                    case "Mot":
                        if (doesVehicleExist)
                        {
                            var testCentreEnabled = await _configService.GetBoolAsync("book_service_enabled");
                            var motPageData = new MotPageData(vehicleId, testCentreEnabled);
                            await _navigationService.NavigateToViaMyCarAsync<MotHistoryViewModel, MotPageData>(
                                motPageData);
                            _messenger.Send(new UpdateCurrentVehicleMessage(vehicleId));
                        }

                        return doesVehicleExist;
                    case "Finance":
                        if (doesVehicleExist)
                        {
                            await _navigationService
                                .NavigateToViaMyCarAsync<MyFinanceViewModel, Guid>(vehicleId);
                            _messenger.Send(new UpdateCurrentVehicleMessage(vehicleId));
                        }

                        return doesVehicleExist;
                    case "Mileage":
                        if (doesVehicleExist)
                        {
                            await _navigationService
                                .NavigateToViaMyCarAsync<UpdateMileageViewModel, Guid>(vehicleId);
                            _messenger.Send(new UpdateCurrentVehicleMessage(vehicleId));
                        }

                        return doesVehicleExist;
                    case "Insurance":
                    case "Tax":
                        if (doesVehicleExist)
                        {
                            await _navigationService
                                .NavigateToViaMyCarAsync<RemindersViewModel, Guid>(vehicleId);
                            _messenger.Send(new UpdateCurrentVehicleMessage(vehicleId));
                        }

                        return doesVehicleExist;
                    // Rewards pops modals itself, since it does not depend on a vehicle id; with a
                    // url it opens the rewards page at that address, otherwise the default rewards
                    // page.
                    case "Rewards":
                        var url = actionData.GetValueOrDefault("url");
                        await _navigationService.PopAllModalPages();
                        if (url != null)
                        {
                            await _navigationService.NavigateToAsync<RewardsViewModel, string>(url);
                        }
                        else
                        {
                            await _navigationService.NavigateToAsync<RewardsViewModel>();
                        }

                        break;
                    // Without a url key, Csi does nothing and the method still returns true.
                    case "Csi":
                        if (actionData.TryGetValue("url", out var uri))
                        {
                            await _navigationService.OpenInternalBrowser(uri);
                        }

                        break;
                    case "Marketing":
                        await HandleMarketingAction(actionData, fromPushNotification);
                        break;
                    // Charge checks the vehicle but opens the charge screen without passing the
                    // vehicle id or sending the vehicle update message.
                    case "Charge":
                        if (doesVehicleExist)
                        {
                            await _navigationService
                                .NavigateToViaMyCarAsync<MyChargeViewModel>();
                        }

                        return doesVehicleExist;
                    default:
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            _analyticsService.TrackException(ex);
        }
        return true;
    }

    /// <summary>
    /// Chooses a destination from launchAction. Because the caller passes its case-insensitive
    /// copy, keys here also ignore case. Unknown or missing actions and url-based actions without a
    /// url do nothing.
    /// </summary>
    private async Task HandleMarketingAction(Dictionary<string, string> customData, bool pushNotification)
    {
        var action = customData.GetValueOrDefault("launchAction");
        var url = customData.GetValueOrDefault("url");
        
        switch (action)
        {
            case "popup":
                if (url is not null)
                {
                    await _navigationService.OpenInternalBrowser(url);
                }

                break;
            case "external":
                if (url is not null)
                {
                    await _navigationService.OpenExternalBrowser(url);
                }

                break;
            case "appstore":

                // TryOpenAsync returns false when no app handles the store scheme. In that case
                // the same listing is opened as a web page.
                var result = await Launcher.Default.TryOpenAsync(new Uri("market://details?id=com.selnevo.customer"));

                // If result is false then the app store is not installed, so open the google play store url in a browser
                if (!result)
                {
                    await Launcher.Default.TryOpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.selnevo.customer"));
                }

                break;
            case "search":
                if (url is not null)
                {
                    await _navigationService.PopAllModalPages();
                    await _navigationService.NavigateToAsync<SearchScanViewModel, string>(url);
                }

                break;
            // The optional title may be null; only the url is required.
            case "launchCustomWebview":
                if (url is not null)
                {
                    var title = customData.GetValueOrDefault("title");
                    var webviewData = new CustomWebviewModel
                    {
                        Url = url,
                        Title = title
                    };
                    await _navigationService.NavigateToAsync<CustomWebviewViewModel, CustomWebviewModel>(webviewData);
                }

                break;
        }
    }

    /// <summary>
    /// Returns the cached list when it has not expired, or an empty list when it has. A remote sync
    /// is attempted only when both flags are true, and offline or failed syncs return the cached
    /// data unchanged.
    /// </summary>
    public async Task<List<Notification>> GetNotifications(bool isConnected, bool shouldRefresh)
    {
        var existingNotifications = new List<Notification>();

        if (!_dataCache.IsExpired(Key))
        {
            existingNotifications = _dataCache.GetData<List<Notification>>(Key) ?? new List<Notification>();
        }

        // We have connectivity and should refresh, go and get from remote, all notification for particular user Id are stored in cache
        if (isConnected & shouldRefresh)
        {
            // On the first sync the stored time is an empty string, so the server is asked for
            // everything.
            var lastUpdatedDate = _preferences.Get("LastNotificationSyncTime", string.Empty);
            var remotePushNotificationsResponse = await RemoteRequestAsync<List<Notification>>(() =>
                Api.NotificationSync(new NotificationLastSyncRequest(lastUpdatedDate)));

            if (remotePushNotificationsResponse.Success)
            {
                // The timestamp is stored in UTC with milliseconds and a trailing Z, and the next
                // call sends it back as the last sync time.
                _preferences.Set("LastNotificationSyncTime", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                var newPushNotifications = remotePushNotificationsResponse.Value;

                // New notifications found, merge them into existing ones
                if (newPushNotifications != null && newPushNotifications.Any())
                {
                    foreach (var newNotification in newPushNotifications)
                    {
                        // Add to existing only if it doesn't already exist
                        if (!existingNotifications.Any(x => x.Id == newNotification.Id))
                        {
                            existingNotifications.Add(newNotification);
                        }
                    }
                }
                else
                {
                    // Ok no new notifications so update all existing notifications are read = true
                    foreach (var notification in existingNotifications)
                    {
                        notification.HasBeenRead = true;
                    }
                }

                // The merged list is saved for a year and the unread count reset to zero after
                // every successful sync, even when nothing changed.
                _dataCache.SetData(Key, existingNotifications, CacheConstants.OneYearExpiry);
                _preferences.Set("HasUnreadNotifications", 0);
            }
        }

        return existingNotifications;
    }

    /// <summary>
    /// The local cache is cleared only when the server deletion succeeds, so a failure leaves the
    /// list intact.
    /// </summary>
    public async Task<bool> DeleteAllNotificationsAsync()
    {
        var deleteNotificationsResponse = await RemoteRequestAsync(() => Api.NotificationsDelete());
        if (deleteNotificationsResponse.Success)
        {
            _dataCache.DeleteData(Key);
        }

        return deleteNotificationsResponse.Success;
    }

    /// <summary>
    /// After a successful server delete, the matching cached item, if any, is removed and the list
    /// rewritten with a fresh one-year expiry.
    /// </summary>
    public async Task<bool> DeleteNotificationAsync(int notificationId)
    {
        var deleteNotificationResponse = await RemoteRequestAsync(() => Api.NotificationDelete(notificationId));
        if (deleteNotificationResponse.Success)
        {
            var notifications = _dataCache.GetData<List<Notification>>(Key);
            var notification = notifications?.SingleOrDefault(x => x.Id == notificationId);
            if (notification is not null)
            {
                notifications?.Remove(notification);
            }

            _dataCache.SetData(Key, notifications, CacheConstants.OneYearExpiry);
        }

        return deleteNotificationResponse.Success;
    }

    /// <summary>
    /// The unread count preference acts as a cache: once it exists, the server is not asked again
    /// here. Sync, read-marking and this method are what update it.
    /// </summary>
    public async Task<int> GetUnreadNotificationCount()
    {
        if (!_preferences.ContainsKey("HasUnreadNotifications"))
        {
            // On failure nothing is stored and 0 is returned, so the next call tries the server
            // again.
            var unreadNotificationCount = await RemoteRequestAsync(Api.GetUnreadNotificationCount);
            if (unreadNotificationCount.Success)
            {
                _preferences.Set("HasUnreadNotifications", unreadNotificationCount.Value);
                return unreadNotificationCount.Value;
            }
        }
        else
        {
            return _preferences.Get("HasUnreadNotifications", 0);
        }

        return 0;
    }

    /// <summary>
    /// Marks one notification read on the server and, on success, removes the matching system
    /// notification by the same id and stores the new unread count.
    /// </summary>
    private async Task<int> SetNotificationAsReadAsync(int notificationId)
    {
        var setNotificationReadResponse = await RemoteRequestAsync(() => Api.SetNotificationRead(notificationId));
        if (setNotificationReadResponse.Success)
        {
            Android.App.NotificationManager.FromContext(Android.App.Application.Context)?.Cancel(notificationId);

            // Negative counts from the server are clamped, so -1 is stored and returned as 0.
            var count = setNotificationReadResponse.Value > 0 ? setNotificationReadResponse.Value : 0;
            _preferences.Set("HasUnreadNotifications", count);

            return count;
        }

        return 0;
    }

    /// <summary>
    /// Without a stored device token it returns the default result and makes no call, so
    /// registration waits until a token has been saved.
    /// </summary>
    public async Task<Result<string>> UpsertAzureNotificationHubInstallationAsync()
    {
        var deviceToken = _preferences.Get("DeviceToken", string.Empty);
        if (string.IsNullOrEmpty(deviceToken)) return default;

        var installationId = _preferences.Get("InstallationId", string.Empty);
        // The installation id is generated once and kept, so repeated upserts update the same
        // installation until logout clears it.
        if (string.IsNullOrWhiteSpace(installationId))
        {
            installationId = Guid.NewGuid().ToString();
            _preferences.Set("InstallationId", installationId);
        }

        var requestModel = new UpsertInstallationRequest
        {
            Platform = DeviceInfo.Platform.ToString(),
            InstallationId = installationId,
            DeviceToken = _preferences.Get("DeviceToken", string.Empty),
            AppVersion = VersionTracking.CurrentVersion
        };

        return await RemoteRequestAsync(() => Api.UpsertHubDevice(requestModel));
    }

    /// <summary>
    /// With no stored installation id there is nothing to remove, so success is reported without a
    /// remote call.
    /// </summary>
    private async Task<Status> DeleteAzureNotificationHubInstallationAsync()
    {
        var installationId = _preferences.Get("InstallationId", string.Empty);

        if (string.IsNullOrWhiteSpace(installationId)) return new Status(true, ApiErrorType.None, null);
        var deleteResponse = await RemoteRequestAsync(() => Api.DeleteHubDevice(installationId));
        if (deleteResponse.Success)
        {
            // Clearing the id on success means the next upsert creates a fresh installation id.
            _preferences.Set("InstallationId", string.Empty);
        }

        return deleteResponse;
    }

    /// <summary>
    /// Maps settingType to a reminder endpoint: 0 mileage, 1 servicing, 2 MOT, 3 insurance, 4 tax,
    /// 5 marketing. The flag is sent as "True" or "False", and marketing sends no reminder
    /// duration.
    /// </summary>
    public async Task<Status> UpdateNotificationSettingsAsync(int settingType, bool pushEnabled, int reminderDuration)
    {
        switch (settingType)
        {
            case 0:
            {
                var requestContent = new Dictionary<string, string>
                {
                    { "mileageNotification", pushEnabled.ToString() },
                    { "reminderDuration", reminderDuration.ToString() }
                };
                return await RemoteRequestAsync(() => Api.UpdateMileageNotification(requestContent));
            }
            case 2:
            {
                var requestContent = new Dictionary<string, string>
                {
                    { "motNotification", pushEnabled.ToString() },
                    { "reminderDuration", reminderDuration.ToString() }
                };
                return await RemoteRequestAsync(() => Api.UpdateMotNotification(requestContent));
            }
            case 1:
            {
                var requestContent = new Dictionary<string, string>
                {
                    { "servicingNotification", pushEnabled.ToString() },
                    { "reminderDuration", reminderDuration.ToString() }
                };
                return await RemoteRequestAsync(() => Api.UpdateServicingNotification(requestContent));
            }
            case 3:
            {
                var requestContent = new Dictionary<string, string>
                {
                    { "insuranceRenewalNotification", pushEnabled.ToString() },
                    { "reminderDuration", reminderDuration.ToString() }
                };
                return await RemoteRequestAsync(() => Api.UpdateInsuranceNotification(requestContent));
            }
            case 4:
            {
                var requestContent = new Dictionary<string, string>
                {
                    { "taxNotification", pushEnabled.ToString() },
                    { "reminderDuration", reminderDuration.ToString() }
                };
                return await RemoteRequestAsync(() => Api.UpdateRoadTaxNotification(requestContent));
            }
            case 5:
            {
                var requestContent = new Dictionary<string, string>
                {
                    { "marketingNotification", pushEnabled.ToString() }
                };
                return await RemoteRequestAsync(() => Api.UpdateMarketingNotification(requestContent));
            }
        }

        // Any other settingType makes no request and returns an unsuccessful status with no error
        // type.
        return new Status(false, ApiErrorType.None, null);
    }

    public async Task<Result<NotificationSettingsResponse>> GetNotificationSettingsAsync()
    {
        return await RemoteRequestAsync(() => Api.GetNotifications());
    }

    /// <summary>
    /// Fire-and-forget with no exception handler, so logout never waits on the hub removal.
    /// </summary>
    private void HandleLoggedOut(object sender, EventArgs e)
    {
        DeleteAzureNotificationHubInstallationAsync().SafeFireAndForget();
    }
}
