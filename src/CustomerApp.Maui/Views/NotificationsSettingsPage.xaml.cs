/*
 * Notification settings page that builds its XAML and then binds the injected view model.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class NotificationsSettingsPage : BasePage
{
    public NotificationsSettingsPage(NotificationsSettingsViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
