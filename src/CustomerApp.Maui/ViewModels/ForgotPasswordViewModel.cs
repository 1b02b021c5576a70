/*
 * Handles a password-reset request from a popup: the user's email is validated, connectivity is
 * checked, and then the account service is asked to send a reset email. The result is reported in
 * a success or error popup. Screen-view and event analytics are logged along the way, and the
 * popup can also be closed or swapped for the support screen.
 */
using System.ComponentModel.DataAnnotations;
using CustomerApp.Attributes;
using CustomerApp.Services.AccountService;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public partial class ForgotPasswordViewModel : ViewModelFormBase
{
    private readonly IAccountService _accountService;
    private readonly IAnalyticsService _analyticsService;

    /// <summary>
    /// Both validators share one message, so an empty address and a malformed address show the same
    /// text.
    /// </summary>
    [ObservableProperty]
    [Required(ErrorMessage = "Please enter a valid email address")]
    [IsValidEmail(ErrorMessage = "Please enter a valid email address")]
    private string? _username;

    [ObservableProperty]
    private bool _showResetPasswordError;

    public ForgotPasswordViewModel(IAccountService accountService, INavigationService navigationService, IPreferences preferences, IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _accountService = accountService;
        _analyticsService = analyticsService;
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("Reset Password");
    }

    [RelayCommand]
    public async Task ResetPassword()
    {
        // Validation runs first, so invalid input never reaches the connectivity check or the
        // account service.
        ValidateAllProperties();
        if (HasErrors)
        {
            return;
        }

        // Returning here comes before IsBusy is set, so the busy state is never touched when
        // offline.
        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        IsBusy = true;

        // This guard keeps a null or blank username from being passed to ForgotPasswordAsync.
        if (!string.IsNullOrWhiteSpace(Username))
        {

            _analyticsService.LogAppEvent("PasswordForgotten");
            var response = await _accountService.ForgotPasswordAsync(Username);

            if (response.Success)
            {
                // The reset popup is closed before the success popup is shown. The success text is
                // the same whether or not an account exists for the address.
                await CloseTapped();
                await NavigationService.ShowSuccessPopup("Request sent", "If there is an account registered to the address entered, you’ll receive an email to reset your password.");
            }
            else
            {
                await NavigationService.ShowErrorPopup("Request sent", "Sorry, we were unable to reset your password");
            }
        }

        IsBusy = false;
    }

    [RelayCommand]
    public async Task CloseTapped()
    {
        await NavigationService.ClosePopupAsync();
    }
    [RelayCommand]
    public async Task SendSupportEmail()
    {
        // The popup is closed first, then navigation goes to the support screen.
        await CloseTapped();
        await NavigationService.NavigateToAsync<SupportViewModel>();
    }
}
