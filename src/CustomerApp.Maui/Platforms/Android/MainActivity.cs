/*
 * Acts as the Android entry activity and connects platform events to the app's shared services.
 * OnCreate resolves the preferences, notification and analytics services from
 * Resolver.ServiceProvider, registers itself as MainApplication.MainActivityInstance, creates the
 * notification channel and then routes the launching intent. OnNewIntent routes later intents the
 * same way, because the SingleTask launch mode reuses this instance. HandleIntent turns a
 * "NotificationPayload" extra into a call on the notification service. Touch dispatch keeps map
 * views from losing gestures to their parents, back presses go to open popups first, and
 * permission results update preferences and the notification hub installation.
 */
#nullable enable
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NotificationService;
using Acr.UserDialogs;
using Mopups.Droid.Implementation;
using Intent = global::Android.Content.Intent;
using Bundle = global::Android.OS.Bundle;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Platform;
using Android.Gms.Maps;
using Microsoft.Maui.Graphics;
using AsyncAwaitBestPractices;

namespace CustomerApp;
/// <summary>
/// Lets http and https links under the onboarding store path open this activity, and AutoVerify
/// asks Android to verify the domain for app links.
/// </summary>
[IntentFilter(new[] { Intent.ActionView },
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
    DataSchemes = new[] { "http", "https" },
    DataHost = "www.selnevo.com",
    DataPathPrefix = "/customer-portal/onboarding/store",
    AutoVerify = true)]
[Activity(Theme = "@style/My.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    private IPreferences? _preferences;
    private INotificationService? _notificationService;
    private IAnalyticsService? _analyticsService;

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // The services must be resolved before HandleIntent runs below, otherwise
        // _notificationService is still null and a notification payload is dropped.
        _preferences = Resolver.ServiceProvider.GetRequiredService<IPreferences>();
        _notificationService = Resolver.ServiceProvider.GetRequiredService<INotificationService>();
        _analyticsService = Resolver.ServiceProvider.GetRequiredService<IAnalyticsService>();

        // Set the current activity to the main activity
        if (Application is not null)
        {
            MainApplication.MainActivityInstance = this;

            // Keep the application orientation portrait to enforce a default experience on tablets
            RequestedOrientation = ScreenOrientation.Portrait;
        }

        CreateNotificationChannel();

        if (Intent is not null)
        {
            // Handles the intent that started the activity, such as a tap on a notification while
            // the app was not running.
            HandleIntent(Intent);
        }

        UserDialogs.Init(this);
    }

    protected override void OnResume()
    {
        base.OnResume();

        // Set the theme
        if (Microsoft.Maui.Controls.Application.Current is not null)
        {
            // Reapplies the dark or light style on every resume according to the system night
            // mode.
            var uiModeManager = (UiModeManager)GetSystemService(UiModeService);
            if (uiModeManager.NightMode is UiNightMode.Yes)
            {
                Theme.ApplyStyle(CustomerApp.Resource.Style.DarkNoTitle, true);
            }
            else
                Theme.ApplyStyle(Resource.Style.LightNoTitle, true);
        }
    }

    // Because of SingleTask, a new intent for the running activity arrives here instead of
    // creating a second instance.
    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);

        if (intent is not null)
        {
            HandleIntent(intent);
        }
    }

    public override bool DispatchTouchEvent(MotionEvent? e)
    {
        if (e is null)
        {
            return base.DispatchTouchEvent(e);
        }

        if (e.Action is MotionEventActions.Down or MotionEventActions.Move or MotionEventActions.Up)
        {
            if (Window?.DecorView is ViewGroup viewGroup)
            {
                var mapViews = viewGroup.GetChildrenOfType<MapView>();
                if (mapViews is not null)
                {
                    foreach (var mapView in mapViews)
                    {
                        // Builds each map's rectangle from its on-screen position and size, so a
                        // map at (0, 400) sized 1080x600 covers x 0 to 1080 and y 400 to 1000.
                        int[] xy = new Int32[2];
                        mapView.GetLocationOnScreen(xy);

                        var mapRectangle = new Rect(xy[0], xy[1], mapView.Width, mapView.Height);

                        if (mapRectangle.Contains(e.GetX(), e.GetY()))
                        {
                            // Stops the map's parent from intercepting the gesture, so a scrolling
                            // container does not take pans meant for the map.
                            mapView.Parent?.RequestDisallowInterceptTouchEvent(true);
                        }
                    }
                }
            }
        }

        // The event is always dispatched normally, and the flag above only changes which view may
        // intercept it.
        return base.DispatchTouchEvent(e);
    }

    public override void OnBackPressed()
    {
        // Handle if a popup is active
        if (AndroidMopups.SendBackPressed())
        {
            // An open popup handled the back press, so the activity does not navigate back.
            return;
        }

        base.OnBackPressed();
    }

    private void HandleIntent(Intent intent)
    {
        if (intent.GetStringExtra("NotificationPayload") is string customNotificationPayload)
        {

            var notificationPayload = JsonSerializer.Deserialize<NotificationPayload>(customNotificationPayload, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });

            if (_notificationService is not null && notificationPayload is not null)
            {
                // A missing or non-numeric "notificationId" leaves the id at 0, so "42" gives 42
                // while "abc" or an absent key gives 0.
                var notificationId = notificationPayload.CustomData.GetValueOrDefault("notificationId");
                int customNotificationId = 0;

                if (int.TryParse(notificationId, out int id))
                {
                    customNotificationId = id;
                }

                // Runs without awaiting, so the intent handling returns at once.
                _notificationService.HandleNotification(customNotificationId, notificationPayload.CustomData, true).SafeFireAndForget();
            }
        }
    }

    private void CreateNotificationChannel()
    {
        // Android 8.0+ (API 26+)
        if (OperatingSystem.IsAndroidVersionAtLeast(26))
        {
            // Channels exist only from API 26, so older versions skip this block entirely.
            string channelName = "ACNotificationChannel";
            string channelTitle = "ACNotificationChannel";
            string channelDescription = string.Empty;
            var channel = new NotificationChannel(channelName, channelTitle, NotificationImportance.Default)
            {
                Description = channelDescription
            };

            var notificationManager = GetSystemService(NotificationService) as NotificationManager;
            notificationManager?.CreateNotificationChannel(channel);
        }
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
        // Forwards the result to MAUI's permission handling before the base class sees it.
        Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        // For request code 104 the flag is stored and the hub installation is refreshed whatever
        // grantResults contains.
        if (requestCode == 104)
        {
            _preferences?.Set("NotificationsPermissionsAsked", true);

            // Exceptions from the asynchronous upsert go to analytics instead of surfacing.
            _notificationService?.UpsertAzureNotificationHubInstallationAsync().SafeFireAndForget(e =>
            {
                _analyticsService?.TrackException(e);
            });
        }
    }
}
