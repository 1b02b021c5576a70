/*
 * View model for a change-password screen that shows the user's stored email, checks the form and
 * connectivity, then asks the account service to change the password. On success it leaves the
 * page, shows a success popup and logs the user out. On failure it shows an error popup. Back and
 * support commands only navigate.
 */
using CustomerApp.Attributes;
using CustomerApp.Models;
using CustomerApp.Services.AccountService;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SecurityService;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace CustomerApp.ViewModels;

public sealed partial class ChangePasswordViewModel : ViewModelFormBase
{
    private readonly IAccountService _accountService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IAuthenticationService _authenticationService;

    /// <summary>
    /// Both attributes are enforced when ValidateAllProperties runs. They share one message, so an
    /// empty email and a malformed one read the same to the user.
    /// </summary>
    [ObservableProperty, Required(ErrorMessage = "Please enter a valid email address"), IsValidEmail(ErrorMessage = "Please enter a valid email address")]
    private string _email;

    public ChangePasswordViewModel(IAccountService accountService, ISecurityService securityService, INavigationService navigationService, IPreferences preferences, IAnalyticsService analyticsService, IAuthenticationService authenticationService)
        : base(navigationService, preferences)
    {
        _accountService = accountService;
        _analyticsService = analyticsService;
        _authenticationService = authenticationService;
        Title = "Change password";
        // The email is filled in once, at construction, from the security service. It is not
        // refreshed when the view reappears.
        Email = securityService.GetEmailAddress();
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("Reset Password");
    }

    [RelayCommand()]
    public async Task ChangePassword()
    {
        // Validation runs before the connectivity check, so form errors show even when offline.
        ValidateAllProperties();
        if (HasErrors)
        {
            return;
        }

        //Has internet connection
        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        IsBusy = true;
        _analyticsService.LogAppEvent("PasswordReset");
        // Because of ConfigureAwait(false), the code after this await may run off the UI thread.
        // That is why both outcomes below are marshalled through MainThread.
        Status result = await _accountService.ChangePasswordAsync().ConfigureAwait(false);
        IsBusy = false;
        if (result.Success)
        {
            // The page is popped first, then the popup is shown, and logout runs only after the
            // popup call completes.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await NavigationService.PopAsync();
                await NavigationService.ShowSuccessPopup("Change password", "You’ll receive an email to reset your password.");
                await _authenticationService.Logout();
            });
            return;
        }

       await MainThread.InvokeOnMainThreadAsync(() => NavigationService.ShowErrorPopup("Change password", "Sorry, we were unable to reset your password"));
    }

    [RelayCommand]
    public async Task GoBackAsync()
    {
        await NavigationService.PopAsync();
    }

    [RelayCommand]
    public async Task SendSupportEmail()
    {
        await NavigationService.NavigateToAsync<SupportViewModel>();
    }
}
