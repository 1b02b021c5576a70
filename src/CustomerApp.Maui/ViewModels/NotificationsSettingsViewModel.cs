/*
 * Backs the reminder settings screen. It loads the user's notification settings from the
 * notification service into observable checkbox and frequency properties, and sends each later
 * change back one setting at a time. When the view appears, when the app resumes and when
 * connectivity changes, it recomputes the offline and permission flags and then reloads the
 * settings in the background. ViewAppeared subscribes to the resume and connectivity events, and
 * ViewDisappeared removes those subscriptions. SettingUpdated does nothing until the first
 * successful load has filled the properties with server values.
 */
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Extensions;
using CustomerApp.Helpers;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.NotificationService;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System.Linq;

namespace CustomerApp.ViewModels;

public partial class NotificationsSettingsViewModel : ViewModelBase
{
    private readonly IAnalyticsService _analyticsService;
    private readonly INotificationService _notificationService;
    private readonly IConnectivity _connectivity;
    /// <summary>
    /// Becomes true at the end of the first SetMenuItems call and is never reset. Until then,
    /// SettingUpdated ignores every call.
    /// </summary>
    private bool _initialLoadComplete;
    public NotificationsSettingsViewModel(IAnalyticsService analyticsService, INavigationService navigationService, INotificationService notificationService, IConnectivity connectivity, IPreferences preferences)
     : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
        _notificationService = notificationService;
        _connectivity = connectivity;

        Title = "Set notifications";
        ShowNotificationIcon = false;
        // Starts busy because nothing has loaded yet. SyncNotificationSettings clears the flag on
        // every path it takes.
        IsBusy = true;
    }

    [ObservableProperty]
    private bool _isOffline;

    [ObservableProperty]
    private bool _pushNotificationsDisabled;

    [ObservableProperty]
    private bool _settingsDisabled;

    [ObservableProperty]
    private bool _mileageChecked;

    [ObservableProperty]
    private NotificationItem _mileageFrequencySelected;

    [ObservableProperty]
    private bool _servicingChecked;

    [ObservableProperty]
    private NotificationItem _servicingFrequencySelected;

    [ObservableProperty]
    private bool _motChecked;

    [ObservableProperty]
    private NotificationItem _motFrequencySelected;

    [ObservableProperty]
    private bool _insuranceChecked;

    [ObservableProperty]
    private NotificationItem _insuranceFrequencySelected;

    [ObservableProperty]
    private bool _taxChecked;

    [ObservableProperty]
    private NotificationItem _taxFrequencySelected;

    [ObservableProperty]
    private bool _marketingChecked;

    [ObservableProperty] private List<StandardMenuItemGroup> _items = new();

    [ObservableProperty]
    private bool _selectionVisible;

    /// <summary>
    /// Frequency is a day count. It is both sent to the service and matched against the server's
    /// values. This list serves mileage with 30 or 90 days.
    /// </summary>
    public List<NotificationItem> MonthlyReminders { get; } = new()
    {
        new NotificationItem()
        {
            Title = NotificationInterval.NotificationSettingsMonthly.GetDescription(),
            Frequency = 30
        },
        new NotificationItem()
        {
            Title = NotificationInterval.NotificationSettings3Months.GetDescription(),
            Frequency = 90
        }
    };
    
    /// <summary>
    /// Serves both servicing and MOT, offering 30, 60 or 90 days.
    /// </summary>
    public List<NotificationItem> YearlyReminders { get; } = new()
    {
        new NotificationItem()
        {
            Title = NotificationInterval.NotificationSettings30Days.GetDescription(),
            Frequency = 30
        },
        new NotificationItem()
        {
            Title = NotificationInterval.NotificationSettings60Days.GetDescription(),
            Frequency = 60
        },
        new NotificationItem()
        {
            Title = NotificationInterval.NotificationSettings90Days.GetDescription(),
            Frequency = 90
        }
    };
    
    /// <summary>
    /// Serves insurance and tax with only 30 or 60 days. A server value of 90 for either finds no
    /// match here.
    /// </summary>
    public List<NotificationItem> TaxInsuranceReminders { get; } = new()
    {
        new NotificationItem()
        {
            Title = NotificationInterval.NotificationSettings30Days.GetDescription(),
            Frequency = 30
        },
        new NotificationItem()
        {
            Title = NotificationInterval.NotificationSettings60Days.GetDescription(),
            Frequency = 60
        }
    };

    public override void ViewAppeared()
    {
        base.ViewAppeared();

        // Each appearance adds one handler to each event. ViewDisappeared removes both.
        App.Resumed += App_Resumed;
        _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

        HandleVisibility();
        // Runs without being awaited, so the screen shows at once while loading. SafeFireAndForget
        // catches exceptions instead of letting them reach the caller.
        SyncNotificationSettings().SafeFireAndForget();

        _analyticsService.LogScreenView("MyReminders Settings");
    }

    private void App_Resumed(object sender, EventArgs e)
    {
        HandleVisibility();
        SyncNotificationSettings().SafeFireAndForget();
    }

    private void HandleVisibility()
    {
        // SyncNotificationSettings reads IsOffline, so every caller runs this first.
        // SettingsDisabled is true if either the device is offline or notification permission is
        // off.
        IsOffline = !IsConnected;
        PushNotificationsDisabled = !_notificationService.AreNotificationPermissionsEnabled();
        SettingsDisabled = PushNotificationsDisabled || IsOffline;
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        App.Resumed -= App_Resumed;
    }

    /// <summary>
    /// Runs the same refresh as App_Resumed whenever the network state changes.
    /// </summary>
    public void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        HandleVisibility();
        SyncNotificationSettings().SafeFireAndForget();
    }

    private async Task<bool> SyncNotificationSettings()
    {
        IsBusy = true;
        if (IsOffline)
        {
            // When offline, disables the first entry of each group in Items. It then assigns a new
            // list so the property raises its change notification. It returns false without
            // calling the service.
            Items = Items.Select(x =>
            {
                x.First().Enabled = false;
                return x;
            }).ToList();
            IsBusy = false;
            return false;
        }
        // On failure, or on a null value, shows an error popup and leaves the current properties
        // untouched.
        var result = await _notificationService.GetNotificationSettingsAsync();
        if (result.Success && result.Value != null)
        {
            SetMenuItems(result.Value);
            // After a successful load, re-registers the device installation in the background. Any
            // exception is passed to TrackException.
            _notificationService.UpsertAzureNotificationHubInstallationAsync().SafeFireAndForget(ex => _analyticsService.TrackException(ex));
        }
        else
        {
             await NavigationService.ShowErrorPopup("Error", "Could not retrieve reminder settings");
        }
        IsBusy = false;
        return result.Success;
    }

    private void SetMenuItems(NotificationSettingsResponse result)
    {
        MileageChecked = result.UpdateMileage;
        // FirstOrDefault leaves the selection null when no option has the server's day count.
        // SettingUpdated later sends a null selection as frequency 0. For example,
        // InsuranceRenewalDaysToRemind of 90 gives a null InsuranceFrequencySelected, which sends
        // 0.
        MileageFrequencySelected = MonthlyReminders.FirstOrDefault(x => x.Frequency == result.UpdateMileageDaysToRemind);
        ServicingChecked = result.ServicingDue;
        ServicingFrequencySelected = YearlyReminders.FirstOrDefault(x => x.Frequency == result.ServicingDueDaysToRemind);
        MotChecked = result.MotDue;
        MotFrequencySelected = YearlyReminders.FirstOrDefault(x => x.Frequency == result.MotDueDaysToRemind);
        InsuranceChecked = result.InsuranceRenewal;
        InsuranceFrequencySelected = TaxInsuranceReminders.FirstOrDefault(x => x.Frequency == result.InsuranceRenewalDaysToRemind);
        TaxChecked = result.TaxDue;
        TaxFrequencySelected = TaxInsuranceReminders.FirstOrDefault(x => x.Frequency == result.TaxDueDaysToRemind);
        MarketingChecked = result.Marketing;

        // Set only after all the assignments above. Any change the view reports during the first
        // load therefore reaches SettingUpdated while the flag is still false, and is ignored.
        _initialLoadComplete = true;
    }

    /// <summary>
    /// Sends one setting. reminderFrequency defaults to 0, which is the value used for marketing.
    /// The method returns whether the service reported success.
    /// </summary>
    private async Task<bool> UpdateSetting(int settingType, bool pushEnabled, int reminderFrequency = 0)
    {
        var result = await _notificationService.UpdateNotificationSettingsAsync(settingType, pushEnabled, reminderFrequency);

        if (result.Success)
        {
            // Only a marketing change re-registers the installation after a successful update.
            if (settingType == (int)NotificationSettingType.Marketing)
            {
                _notificationService.UpsertAzureNotificationHubInstallationAsync().SafeFireAndForget(ex => _analyticsService.TrackException(ex));
            }
        }
        else
        {
            // Internet errors get an offline message. Every other error type gets a generic one.
            if (result.ErrorType == ApiErrorType.Internet)
            {
                await NavigationService.ShowErrorPopup("Your device is offline", "Check your internet connection");
            }
            else
            {
                await NavigationService.ShowErrorPopup("Error", "Could not update reminder settings");
            }
        }
        return result.Success;
    }

    [RelayCommand]
    private async Task SettingUpdated(NotificationSettingType settingType)
    {
        // Blocks updates until server values have been loaded.
        if(!_initialLoadComplete)
        {
            return;
        }

        // Offline changes are dropped without calling the service.
        if (IsOffline)
            return;

        var pushEnabled = false;
        int frequency = 0;
        string action = string.Empty;
        // Picks the checkbox, the selected frequency and the analytics event name for the given
        // type. Marketing has no frequency, so its frequency stays 0.
        switch (settingType)
        {
            case NotificationSettingType.Mileage:
                action = "MyReminderMileage";
                pushEnabled = MileageChecked;
                frequency = MileageFrequencySelected?.Frequency ?? 0;
                break;
            case NotificationSettingType.Servicing:
                action = "MyReminderServicing";
                pushEnabled = ServicingChecked;
                frequency = ServicingFrequencySelected?.Frequency ?? 0;
                break;
            case NotificationSettingType.MOT:
                action = "MyReminderMOT";
                pushEnabled = MotChecked;
                frequency = MotFrequencySelected?.Frequency ?? 0;
                break;
            case NotificationSettingType.Insurance:
                action = "MyReminderInsurance";
                pushEnabled = InsuranceChecked;
                frequency = InsuranceFrequencySelected?.Frequency ?? 0;
                break;
            case NotificationSettingType.Tax:
                action = "MyReminderTax";
                pushEnabled = TaxChecked;
                frequency = TaxFrequencySelected?.Frequency ?? 0;
                break;
            case NotificationSettingType.Marketing:
                action = "MyReminderMarketing";
                pushEnabled = MarketingChecked;
                break;
        }

        // The returned success is ignored, so the analytics event below is logged even when the
        // update fails.
        await UpdateSetting((int)settingType, pushEnabled, frequency);

        var actionParams = new Dictionary<object, object>();
        actionParams.Add("PushEnabled", pushEnabled);
        // For example, Tax checked with 60 days logs "MyReminderTax" with PushEnabled true and
        // Frequency 60. Marketing logs only PushEnabled.
        if (settingType != NotificationSettingType.Marketing)
            actionParams.Add("Frequency", frequency);

        _analyticsService.LogAppEvent(action, actionParams);
    }

    [RelayCommand]
    private void UpdateNotificationPreferences()
    {
        // Opens the system settings page for this app, where notification permission can be turned
        // on. Returning to the app raises App.Resumed, which rechecks the permission.
        AppInfo.ShowSettingsUI();
    }
}
