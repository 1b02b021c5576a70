/*
 * Shared page base that reports appearing and disappearing to its IViewModel and manages one
 * notification toolbar button. On appearing, it decides in the background whether to show the
 * bell. If the view model wants it, unread state is fetched off the UI thread, then the icon is
 * picked and the item added on the main thread; otherwise the item is removed.
 * RefreshNotificationIcon reruns the same check on demand.
 */
using System.Diagnostics.CodeAnalysis;
using CustomerApp.Handlers.ImageSource;
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

[SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = "<Pending>")]
public partial class BasePage
{
    private readonly ToolbarItem _toolbarItem;

    /// <summary>
    /// Throws InvalidOperationException when no IViewModel is bound, so the lifecycle overrides
    /// fail without one.
    /// </summary>
    public IViewModel ViewModel => BindingContext as IViewModel ?? throw new InvalidOperationException();
    
    public BasePage()
    {
        InitializeComponent();
        _toolbarItem = new ToolbarItem
        {
            Order = ToolbarItemOrder.Primary
        };
        // The command is bound by path name, so it resolves against whatever binding context the
        // item receives.
        _toolbarItem.SetBinding(MenuItem.CommandProperty, nameof(IViewModel.ShowNotificationsCommand));
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ViewModel.ViewAppeared();
        ShowHideNotificationIcon(ViewModel?.ShowNotificationIcon ?? false).SafeFireAndForget();
        // Null-conditional access skips the Android status-bar flag change when there is no
        // current activity or window.
        Platform.CurrentActivity?.Window?.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);
    }
    
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        ViewModel.ViewDisappeared();
    }

    public void RefreshNotificationIcon()
    {
        ShowHideNotificationIcon(ViewModel?.ShowNotificationIcon ?? false).SafeFireAndForget();
    }

    private async Task ShowHideNotificationIcon(bool show)
    {
        if (show)
        {
            var hasUnreadNotifications = await Task.Run(ViewModel.HasUnreadNotifications);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _toolbarItem.IconImageSource = new CustomImageSource
                {
                    File = hasUnreadNotifications ? "notification_bell_icon_unread.png" : "notification_bell_icon.png" 
                };
                // Repeated appearances reuse one item, so the Contains check keeps it from being
                // added twice.
                if (!ToolbarItems.Contains(_toolbarItem))
                {
                    ToolbarItems.Add(_toolbarItem);
                }
            });
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (ToolbarItems.Contains(_toolbarItem))
                {
                    ToolbarItems.Remove(_toolbarItem);
                }
            });
        }
    }
}
