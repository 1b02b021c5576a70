/*
 * Drives the login screen and the first-run "get started" screen. Login validates the credentials
 * and authenticates. On success it clears the fields and navigates to the car screen. On failure
 * it builds an error message in three parts, a lead text, optional link text and a closing span,
 * and records whether the link may open the forgot-password popup. The "ShowInitialScreen"
 * preference decides whether the get-started view shows, and dismissing it persists false. The
 * hosting view supplies the focus actions.
 */
using System.ComponentModel.DataAnnotations;
using CustomerApp.Attributes;
using CustomerApp.Enums;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.ApplicationModel;

namespace CustomerApp.ViewModels
{
    public partial class LoginViewModel : ViewModelFormBase, IViewModel<bool>
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IAnalyticsService _analyticsService;

        [ObservableProperty]
        [Required(ErrorMessage = "Please enter a valid email address")]
        [IsValidEmail(ErrorMessage = "Please enter a valid email address")]
        private string? _username;

        [ObservableProperty]
        [Required(ErrorMessage = "Please enter your password")]
        private string? _password;

        [ObservableProperty]
        private bool _showResetPasswordError;

        [ObservableProperty]
        private bool _showGetStarted;

        [ObservableProperty]
        private string? _errorMessage;

        [ObservableProperty]
        private string? _hyperLinkText;

        [ObservableProperty]
        private string? _endSpanText;

        [ObservableProperty]
        private bool _isForcedLogout;

        /// <summary>
        /// Each failure case in Login resets this flag, and ShowLoginHelp reads it. A link tap
        /// after a connectivity or other error therefore does nothing.
        /// </summary>
        private bool _canResetPassword = true;

        public LoginViewModel(
            IAuthenticationService authenticationService,
            INavigationService navigationService,
            IPreferences preferences,
            IAnalyticsService analyticsService)
            : base(navigationService, preferences)
        {
            _authenticationService = authenticationService;
            _analyticsService = analyticsService;

            // The backing field is assigned directly, so no change notification fires during
            // construction. The preference defaults to true until GetStarted has stored false.
            _showGetStarted = BasePreferences.Get<bool>("ShowInitialScreen", true);
        }

        public Action FocusOnUsernameAction { get; set; }
        public Action FocusOnPasswordAction { get; set; }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // The screen name logged follows which view is showing, for example "Onboarding" on a
            // first run.
            _analyticsService.LogScreenView(ShowGetStarted ? "Onboarding" : "Login");
        }

        /// <summary>
        /// Receives the navigation parameter that marks a forced logout and exposes it for binding.
        /// </summary>
        public void Prepare(bool isForcedLogout)
        {
            IsForcedLogout = isForcedLogout;
        }

        public override Task InitialiseAsync()
        {
            // The credentials are cleared each time the screen initialises, so earlier input does
            // not linger.
            Username = null;
            Password = null;

            return base.InitialiseAsync();
        }

        [RelayCommand]
        public async Task Login()
        {
            ValidateAllProperties();
            if (HasErrors)
            {
                return;
            }

            IsBusy = true;

            // The finally block resets IsBusy after a success return, a failure, or an exception
            // from AuthenticateAsync.
            try
            {
                var authResponse = await _authenticationService.AuthenticateAsync(Username, Password);

                if (authResponse.Success)
                {
                    // The credentials are cleared before navigating away, so they are not kept on
                    // this view model.
                    Username = null;
                    Password = null;

                    await NavigationService.NavigateToAsync<MyCarViewModel>();
                    return;
                }


                // The three strings form one sentence. For IncorrectEmailPassword it reads
                // "...your password, reset it now." with "reset it now" as the link. Cases without
                // a link null both trailing spans.
                switch (authResponse.ErrorType)
                {
                    case LoginErrorType.IncorrectEmailPassword:
                        ErrorMessage = "Incorrect email or password. If you don't remember your password, ";
                        HyperLinkText = "reset it now";
                        EndSpanText = ".";
                        _canResetPassword = true;
                        break;
                    case LoginErrorType.AccountLocked:
                        ErrorMessage = "Your account has been locked due to too many unsuccessful log in attempts. To unlock your account please ";
                        HyperLinkText = "reset your password";
                        EndSpanText = ".";
                        _canResetPassword = true;
                        break;
                    case LoginErrorType.ConnectivityError:
                        ErrorMessage = "We’re unable to log you in right now. Please check your connection and try again.";
                        HyperLinkText = null;
                        EndSpanText = null;
                        _canResetPassword = false;
                        break;
                    default:
                        ErrorMessage = "We're having trouble logging you in, please try again";
                        HyperLinkText = null;
                        EndSpanText = null;
                        _canResetPassword = false;
                        break;
                }

                // Reached for every failed authentication. ResetFieldState hides the message
                // again.
                ShowResetPasswordError = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        public void ResetFieldState()
        {
            ShowResetPasswordError = false;
        }

        [RelayCommand]
        public async Task ShowLoginHelp()
        {
            if (_canResetPassword)
            {
                await NavigationService.NavigateToPopupAsync<ForgotPasswordViewModel>();
            }
        }

        [RelayCommand]
        public void FocusOnPassword()
        {
            // Does nothing if the view has not set the action.
            FocusOnPasswordAction?.Invoke();
        }

        [RelayCommand]
        public void GetStarted()
        {
            ShowGetStarted = false;

            // Persisting false means the next construction reads it and goes straight to login.
            BasePreferences.Set("ShowInitialScreen", false);
        }

        [RelayCommand]
        public void ResetTermsAccepted()
        {
        }

        [RelayCommand]
        public void PopulateDefault()
        {

        }
    }
}
