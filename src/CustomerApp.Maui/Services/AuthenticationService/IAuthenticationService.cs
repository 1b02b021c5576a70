// Contract of AuthenticationService, read off its implementation's public members.
using CustomerApp.Models;

namespace CustomerApp.Services.AuthenticationService;

public interface IAuthenticationService
{
    Task<AuthResponse> AuthenticateAsync(string email, string password);
    event EventHandler? LoggedOut;
    Task<AuthResponse> ReauthenticateAsync(string refreshToken);
    Task<string> GetValidAccessTokenAsync();
    Task Logout();
}
