/*
 * Handles sign-in, token refresh and sign-out against Auth0 for the app. AuthenticateAsync trades
 * an email and password for tokens that go to the security service, and sets the "IsLoggedInKey"
 * preference that GetValidAccessTokenAsync checks first. GetValidAccessTokenAsync returns the
 * stored access token or refreshes it through ReauthenticateAsync, one caller at a time. Missing
 * tokens or a rejected refresh token lead to a forced logout. Logout and forced logout share
 * InternalLogout, which wipes cached data, preferences, notifications and matching files, raises
 * LoggedOut, then navigates to the login screen.
 */
using Auth0.AuthenticationApi;
using Auth0.AuthenticationApi.Models;
using Auth0.Core.Exceptions;
using CustomerApp.Cache;
using CustomerApp.Enums;
using CustomerApp.Exceptions;
using CustomerApp.Helpers;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SecurityService;
using CustomerApp.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Microsoft.IdentityModel.Tokens;
using System.Net;
using System.IdentityModel.Tokens.Jwt;
using Android.App;

namespace CustomerApp.Services.AuthenticationService;

public class AuthenticationService : IAuthenticationService
{
    private readonly IAuthenticationApiClient _authenticationApiClient;
    private readonly ISecurityService _securityService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IConnectivity _connectivity;
    private readonly IDataCache _dataCache;
    private readonly IPreferences _preferences;
    private readonly INavigationService _navigationService;
    
    /// <summary>
    /// Static, so every instance shares the same LoggedOut subscribers; the manager holds them
    /// weakly and does not keep them alive.
    /// </summary>
    private static readonly WeakEventManager LoggedOutEventManager = new();
    /// <summary>
    /// Lets only one caller at a time read, check and refresh the tokens, so concurrent requests
    /// near expiry do not each start a refresh.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public AuthenticationService(
        IAuthenticationApiClient authenticationApiClient,
        ISecurityService securityService,
        IAnalyticsService analyticsService,
        IConnectivity connectivity,
        IDataCache dataCache,
        IPreferences preferences,
        INavigationService navigationService)
    {
        _authenticationApiClient = authenticationApiClient;
        _securityService = securityService;
        _analyticsService = analyticsService;
        _connectivity = connectivity;
        _dataCache = dataCache;
        _preferences = preferences;
        _navigationService = navigationService;
    }

    public async Task<AuthResponse> AuthenticateAsync(string email, string password)
    {
        // Input and connectivity are checked before any network call; each failure returns a
        // distinct ErrorType with Success left false.
        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
        {
            return new AuthResponse
            {
                Success = false,
                ErrorType = LoginErrorType.UsernamePasswordEmpty
            };
        }

        if (_connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            return new AuthResponse
            {
                Success = false,
                ErrorType = LoginErrorType.ConnectivityError
            };
        }
        
        var authResponse = new AuthResponse();
        
        try
        {
            AccessTokenResponse authenticate =
                await _authenticationApiClient.GetTokenAsync(new ResourceOwnerTokenRequest
                {
                    ClientId = "YOUR_AUTH0_CLIENT_ID",
                    Scope = "openid profile offline_access authorization_code code device_sso",
                    Audience = "https://mobile.example",
                    Username = email,
                    Password = password,
                });

            // Tokens are stored before the login flag is set, so GetValidAccessTokenAsync never
            // sees the flag without tokens from this call.
            _securityService.SaveAuthTokens(authenticate.AccessToken, authenticate.RefreshToken);
            _preferences.Set("IsLoggedInKey", true);
            
            authResponse.Success = true;
        }
        catch (RateLimitApiException rateException)
        {
            authResponse.ErrorMessage = rateException.Message;
            authResponse.ErrorType = LoginErrorType.AccountLocked;
        }
        catch (ErrorApiException exception)
        {
            authResponse.ErrorMessage = exception.Message;

            // Rejected credentials return early without being sent to analytics; any other status
            // counts as unexpected and is tracked.
            if (exception.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                authResponse.ErrorType = LoginErrorType.IncorrectEmailPassword;
                return authResponse;
            }
            
            authResponse.ErrorType = LoginErrorType.UnexpectedError;
            _analyticsService.TrackException(exception);
        }
        catch (Exception e)
        {
            authResponse.ErrorType = LoginErrorType.UnexpectedError;
            authResponse.ErrorMessage = e.Message;
            _analyticsService.TrackException(e);
        }

        return authResponse;
    }

    public event EventHandler? LoggedOut
    {
        add => LoggedOutEventManager.AddEventHandler(value);
        remove => LoggedOutEventManager.RemoveEventHandler(value);
    }

    public async Task<AuthResponse> ReauthenticateAsync(string refreshToken)
    {
        var authResponse = new AuthResponse();

        try
        {
            var authenticate = await _authenticationApiClient.GetTokenAsync(new RefreshTokenRequest
            {
                ClientId = "YOUR_AUTH0_CLIENT_ID",
                Scope = "openid profile offline_access authorization_code code device_sso",
                Audience = "https://mobile.example",
                RefreshToken = refreshToken,
            });

            // Only the access token comes from the response; the refresh token passed in is stored
            // again alongside it.
            _securityService.SaveAuthTokens(authenticate.AccessToken, refreshToken);

            return new AuthResponse(authenticate.AccessToken);
        }
        catch (ErrorApiException e)
        {
            // Only 401 and 403 mark the refresh token as invalid, which GetValidAccessTokenAsync
            // treats as grounds for a forced logout. Any other failure leaves ErrorType at its
            // default.
            if (e.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                authResponse.ErrorType = LoginErrorType.RefreshTokenInvalid;
            }
            
            authResponse.Error = e;
            authResponse.ErrorMessage = e.Message;
            _analyticsService.TrackException(e);
        }
        catch (Exception e)
        {
            authResponse.Error = e;
            authResponse.ErrorMessage = e.Message;
            _analyticsService.TrackException(e);
        }

        return authResponse;
    }

    public async Task<string> GetValidAccessTokenAsync()
    {
        // Returns an empty string without taking the semaphore or touching secure storage when no
        // login has been recorded.
        if (!_preferences.Get("IsLoggedInKey", false))
        {
            return string.Empty;
        }
        
        await _semaphore.WaitAsync();
        
        try
        {
            string? refreshToken = _securityService.GetRefreshToken();
            if (string.IsNullOrWhiteSpace(refreshToken))
            {
                // The logout runs while the semaphore is held, and the LoggedOutException
                // propagates to the caller. The finally block still releases the semaphore.
                await InternalLogout(true);
                throw new LoggedOutException();
            }

            string? accessToken = _securityService.GetAccessToken();
            if (accessToken is null or "")
            {
                await InternalLogout(true);
                throw new LoggedOutException();
            }

            var tokenHandler = new JwtSecurityTokenHandler();
            // ReadToken only decodes the JWT and does not check its signature. A malformed token
            // throws here, and the finally block still releases the semaphore.
            var token = tokenHandler.ReadToken(accessToken);

            // The token is reused only if it is still valid more than ten minutes from now. For
            // example, a token expiring in 15 minutes is returned as is, while one expiring in 5
            // minutes triggers a refresh.
            if (token.ValidTo > DateTime.UtcNow.AddMinutes(10))
            {
                return accessToken;
            }

            var reauthenticate = await ReauthenticateAsync(refreshToken);
            if (reauthenticate.Success)
            {
                return reauthenticate.Token!;
            }
            
            // Other refresh failures, such as network errors, keep the user logged in and fall
            // through to return an empty string.
            if (reauthenticate.ErrorType is LoginErrorType.RefreshTokenInvalid)
            {
                await InternalLogout(true);
                throw new LoggedOutException();
            }
        }
        finally
        {
            _semaphore.Release();
        }

        return string.Empty;
    }

    public Task Logout()
    {
        return InternalLogout(false);
    }

    /// <summary>
    /// forced is passed on to the login screen. Storage and cache are cleared before LoggedOut is
    /// raised, so handlers already see the cleared state.
    /// </summary>
    private async Task InternalLogout(bool forced)
    {
        _analyticsService.LogAppEvent("Logout");
        _dataCache.ClearCache();
        _securityService.ClearSecureStorage();

        _preferences.Remove("BranchesLastUpdatedDate");
        // Notification sync time and unread count are reset to values rather than removed, unlike
        // the date keys around them.
        _preferences.Set("LastNotificationSyncTime", string.Empty);
        _preferences.Set("IsLoggedInKey", false);
        _preferences.Set("HasUnreadNotifications", 0);
        _preferences.Remove("ChargeLocationsLastUpdateDate");
        _preferences.Remove("ChargeMissedFeedbackLastSubmittedTime");
        
        // Cancels every notification the app has posted through the Android notification manager.
        // The null check covers FromContext returning no manager.
        NotificationManager? notificationManager = NotificationManager.FromContext(Platform.AppContext);
        notificationManager?.CancelAll();
        
        Firebase.Installations.FirebaseInstallations.Instance.Delete();
        _analyticsService.RefreshAnalyticsSettings();
        
        ClearFiles();
        OnLoggedOut();

        await _navigationService.NavigateToAsync<LoginViewModel, bool>(forced);
    }

    private void OnLoggedOut()
    {
        LoggedOutEventManager.HandleEvent(this, EventArgs.Empty, nameof(LoggedOut));
    }

    private void ClearFiles()
    {
        var d = new DirectoryInfo(DocumentPathHelper.GetDocumentPath());
        // The interpolation yields a literal "*" inside the parentheses, so the pattern matches
        // any file in the document folder whose name has that prefix, that bracketed wildcard and
        // the .pdf extension.
        foreach (var fi in d.EnumerateFiles($"Example Motors Service Agreement ({"*"}).pdf"))
        {
            fi.Delete();
        }
    }
}
