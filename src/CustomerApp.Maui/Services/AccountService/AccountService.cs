/*
 * Runs two account requests on the shared Api client through the base class's RemoteRequestAsync
 * and returns its Status unchanged. The two calls differ in whether the request is marked as
 * needing authentication.
 */
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.AuthenticationService;
using Refit;
using CustomerApp.Services.Api;

namespace CustomerApp.Services.AccountService;

public class AccountService : BaseApiService, IAccountService
{
    public AccountService(IAnalyticsService analyticsService, IAuthenticationService authenticationService) : base(authenticationService, analyticsService)
    {
    }

    public async Task<Status> ForgotPasswordAsync(string email)
    {
        var content = new ForgotPassword(email: email, confirm: "<forgot-password-confirm-key>");

        // Marked hasAuth false, unlike ChangePasswordAsync; the body carries the email plus a
        // fixed confirm value.
        var status = await RemoteRequestAsync(() => Api.ForgotPassword(content), hasAuth: false);

        return status;
    }

    public async Task<Status> ChangePasswordAsync()
    {
        var status = await RemoteRequestAsync(() => Api.ChangePassword(), hasAuth: true);

        return status;
    }
}
