/*
 * Shows the user's notifications grouped into "This week", "This month" and "Older" sections, and
 * lets the user refresh, delete one, clear all or open one. Every load, delete or clear updates
 * the flat _notifications list and then calls BuildGroupedNotifications, which rebuilds the bound
 * groups and HasNotifications from it. ViewAppeared and ViewDisappeared pair up: one subscribes to
 * connectivity changes and sets IsVisible, the other undoes both. IsVisible also gates refreshes
 * triggered by NotificationArrivedMessage, so arrivals only reload while the page is shown.
 */
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Enums;
using CustomerApp.Extensions;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.NotificationService;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class NotificationsViewModel : ViewModelBase, IRecipient<NotificationArrivedMessage>
{
    private readonly INotificationService _notificationService;
    private readonly IConnectivity _connectivity;
    private readonly IAnalyticsService _analyticsService;

    /// <summary>
    /// Flat source list that every grouping is built from; the bound groups are never edited
    /// directly.
    /// </summary>
    private List<Notification> _notifications = new();

    /// <summary>
    /// Set only between ViewAppeared and ViewDisappeared; Receive checks it so hidden pages skip
    /// network refreshes.
    /// </summary>
    bool IsVisible;

    [ObservableProperty]
    private bool _hasConnection;

    [ObservableProperty]
    private bool _hasNotifications;

    [ObservableProperty]
    private bool _isRefreshing;

    [ObservableProperty]
    private IList<NotificationGroup> _groupedNotifications = new List<NotificationGroup>();

    public NotificationsViewModel(INavigationService navigationService,
        INotificationService notificationService,
        IPreferences preferences,
        IMessenger messenger,
        IConnectivity connectivity,
        IAnalyticsService analyticsService
        ) : base(navigationService, preferences)
    {
        _notificationService = notificationService;
        _connectivity = connectivity;

        Title = "Notifications";
        ShowNotificationIcon = false;
        
        // Registration is what routes NotificationArrivedMessage to Receive; without it new
        // arrivals never refresh this page.
        messenger.Register<NotificationArrivedMessage>(this);

        _analyticsService = analyticsService;
    }

    /// <summary>
    /// Loads in two passes: a first fetch with only the connection flag fills the list, then the
    /// GetNotifications command fetches again with its extra true argument and rebuilds the groups.
    /// </summary>
    public override async void ViewAppeared()
    {
        base.ViewAppeared();

        _analyticsService.LogScreenView("MyReminders List");
        
        HasConnection = IsConnected;

        // Unsubscribed in ViewDisappeared, so each appearance adds exactly one handler.
        _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

        IsVisible = true;
        IsBusy = true;
        _notifications = await _notificationService.GetNotifications(HasConnection);
        BuildGroupedNotifications();

        await GetNotifications();
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();

        _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

        IsVisible = false;
    }
    
    public void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        // Only full internet access counts as connected; any other NetworkAccess value sets
        // HasConnection false.
        HasConnection = e.NetworkAccess == NetworkAccess.Internet;
    }

    public void Receive(NotificationArrivedMessage message)
    {
        if (message.Value && IsVisible)
        {
            // Runs the refresh on the thread pool without awaiting; SafeFireAndForget keeps an
            // exception from escaping unobserved.
            Task.Run(() => GetNotifications())
                .SafeFireAndForget();
        }
    }

    private void BuildGroupedNotifications()
    {
        var notifications = _notifications
            .OrderByDescending(n => n.CreatedOn)
            .ToList();

        var thisWeek = new NotificationGroup { Id = 1, TimePeriod = "This week" };
        var thisMonth = new NotificationGroup { Id = 2, TimePeriod = "This month" };
        var older = new NotificationGroup { Id = 3, TimePeriod = "Older" };

        var today = DateTime.Today;
        var startOfMonth = new DateTime(today.Year, today.Month, 1);
        // DayOfWeek counts Sunday as 0, so weeks start on Sunday: on a Wednesday (3) this steps
        // back three days.
        var startOfWeek = today.AddDays(-(int)today.DayOfWeek);

        foreach (var notification in notifications)
        {
            var notificationDate = notification.CreatedOn.Date;

            // When the week began in the previous month, a date before the week start is also
            // before the month start and lands in Older. In that case This month stays empty, and
            // last month's days inside this week count as This week.
            if (notificationDate < startOfMonth && notificationDate < startOfWeek)
            {
                older.Add(notification);
            }
            else if (notificationDate < startOfWeek)
            {
                thisMonth.Add(notification);
            }
            else
            {
                // Anything on or after the week start goes here, including dates later than today.
                thisWeek.Add(notification);
            }
        }

        var groups = new List<NotificationGroup>();
        // Empty groups are dropped, so the list shows only sections with items and
        // HasNotifications is false when all three are empty.
        if (thisWeek.Any())
        {
            groups.Add(thisWeek);
        }

        if (thisMonth.Any())
        {
            groups.Add(thisMonth);
        }

        if (older.Any())
        {
            groups.Add(older);
        }


        HasNotifications = groups.Any();

        GroupedNotifications = groups;
    }

    [RelayCommand]
	private async Task GetNotifications()
    {
        IsRefreshing = true;
        IsBusy = true;
        // The flags are reset only after this awaited fetch and the rebuild finish.
        _notifications = await _notificationService.GetNotifications(HasConnection, true);
        BuildGroupedNotifications();
        IsRefreshing = false;
        IsBusy = false;
    }

	[RelayCommand]
	private async Task GoBack()
	{
        await NavigationService.PopAsync();
	}

    [RelayCommand]
    private async Task ShowSettingsAsync()
    {
        var sourceValue = new Dictionary<object, object> { { "Source", "SettingsCog" } };

        _analyticsService.LogAppEvent("NotificationSettingsLaunch", sourceValue);

        await NavigationService.NavigateToModalAsync<NotificationsSettingsViewModel>();
    }

    [RelayCommand]
    private async Task ClearNotifications()
    {
        var confirmed = await NavigationService.ShowConfirmationPopup(string.Empty, "Are you sure you want to clear all notifications?", "Confirm", ButtonState.Success);

        if (!confirmed) return;

        // do an updated network connection check, as we need a reliable connection to perform this action
        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        var response = await _notificationService.DeleteAllNotificationsAsync();

        if (response)
        {
            // Both collections are reset before the rebuild, which then publishes empty groups and
            // sets HasNotifications false.
            GroupedNotifications = new List<NotificationGroup>();
            _notifications = new List<Notification>();
            BuildGroupedNotifications();

            await NavigationService.ShowSnackbar("All notifications cleared", SnackbarType.Success);
        }
        else
        {
            await NavigationService.ShowErrorPopup("Error", "Could not clear notifications, please try again later");
        }
    }

    [RelayCommand]
    private async Task DeleteNotification(object param)
    {
        if (param is Notification notification)
        {
            // The local list changes only after the service reports success, so a failed delete
            // leaves the item on screen.
            var response = await _notificationService.DeleteNotificationAsync(notification.Id);

            if (response)
            {
                // Removal is by the same object passed from the view, which came from
                // _notifications.
                _notifications.Remove(notification);
                BuildGroupedNotifications();
            }
            else
            {
                await NavigationService.ShowErrorPopup("Error", "Could not delete notification, please try again later");
            }
        }
    }

    [RelayCommand]
    private async Task SelectNotificationAsync(object param)
    {
        if (param is Notification notification)
        {
            // Notifications without CustomData do nothing when selected.
            if (notification.CustomData is not null)
            {
                var response = await _notificationService.HandleNotification(notification.Id, notification.CustomData);

                // A false result is reported as the vehicle no longer belonging to the account.
                if (!response)
                {
                    await NavigationService.ShowSnackbar("This vehicle is no longer associated with this account", SnackbarType.Warning);
                }
            }
        }
    }
}
