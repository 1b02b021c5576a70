// The sign-in tokens kept in secure storage, and the e-mail address read from the access token.
using System.IdentityModel.Tokens.Jwt;
using CustomerApp.SecureStorage;

namespace CustomerApp.Services.SecurityService;

public interface ISecurityService
{
    void SaveAuthTokens(string accessToken, string refreshToken);
    string? GetAccessToken();
    string? GetRefreshToken();
    string GetEmailAddress();
    void ClearSecureStorage();
}

public class SecurityService : ISecurityService
{
    private const string AccessTokenKey = "AccessToken";
    private const string RefreshTokenKey = "RefreshToken";
    private readonly ICustomSecureStorage _secureStorage;

    public SecurityService(ICustomSecureStorage secureStorage)
    {
        _secureStorage = secureStorage;
    }

    public void SaveAuthTokens(string accessToken, string refreshToken)
    {
        _secureStorage.Set(AccessTokenKey, accessToken);
        _secureStorage.Set(RefreshTokenKey, refreshToken);
    }

    public string? GetAccessToken() => _secureStorage.Get(AccessTokenKey);

    public string? GetRefreshToken() => _secureStorage.Get(RefreshTokenKey);

    public string GetEmailAddress()
    {
        var token = GetAccessToken();
        if (string.IsNullOrWhiteSpace(token))
        {
            return string.Empty;
        }

        var claims = new JwtSecurityTokenHandler().ReadJwtToken(token).Claims;
        return claims.FirstOrDefault(c => c.Type == "email" || c.Type.EndsWith("/email"))?.Value ?? string.Empty;
    }

    public void ClearSecureStorage() => _secureStorage.RemoveAll();
}
