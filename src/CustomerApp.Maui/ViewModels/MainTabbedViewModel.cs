/*
 * Exposes whether a user is logged in for the tabbed main page, reading the stored preference once
 * when the view model is built.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Models;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SecurityService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class MainTabbedViewModel : ViewModelBase
{
    [ObservableProperty] private bool _isLoggedIn;

    public MainTabbedViewModel(ISecurityService securityService, INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
    {
        // A missing key yields false. The value is not re-read later.
        IsLoggedIn = preferences.Get("IsLoggedInKey", false);
    }

}
