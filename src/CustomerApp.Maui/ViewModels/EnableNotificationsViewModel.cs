/*
 * Drives a popup that lists notification benefits. Closing only dismisses it, while enabling
 * dismisses it and then opens the app's system settings page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Constants;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class EnableNotificationsViewModel : ViewModelBase
{
    public EnableNotificationsViewModel(INavigationService navigationService,
        IPreferences preferences) : base(navigationService,
        preferences)
    {
    }

    public IEnumerable<string> NotificationsBenefits => StringConstants.NotificationsBenefits;

    [RelayCommand]
    async Task CloseTapped()
    {
        await NavigationService.ClosePopupAsync();
    }

    [RelayCommand]
    async Task EnableNotifications()
    {
        // Reuses the close step so the popup is dismissed before leaving for settings.
        await CloseTapped();
        AppInfo.ShowSettingsUI();
    }
}
