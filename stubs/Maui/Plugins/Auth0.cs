// Stand-in for Auth0.AuthenticationApi: password and refresh-token grants posted to https://{domain}/oauth/token (or {base URI}/oauth/token).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Auth0.AuthenticationApi.Models;
using Auth0.Core.Exceptions;

namespace Auth0.AuthenticationApi.Models
{
    public abstract class TokenRequestBase
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
        public string Audience { get; set; }
    }

    public class ResourceOwnerTokenRequest : TokenRequestBase
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Realm { get; set; }
    }

    public class RefreshTokenRequest : TokenRequestBase
    {
        public string RefreshToken { get; set; }
    }

    public class AccessTokenResponse
    {
        [JsonPropertyName("access_token")] public string AccessToken { get; set; }
        [JsonPropertyName("refresh_token")] public string RefreshToken { get; set; }
        [JsonPropertyName("id_token")] public string IdToken { get; set; }
        [JsonPropertyName("token_type")] public string TokenType { get; set; }
        [JsonPropertyName("expires_in")] public int ExpiresIn { get; set; }
    }
}

namespace Auth0.Core.Exceptions
{
    public class ApiError
    {
        [JsonPropertyName("error")] public string Error { get; set; }
        [JsonPropertyName("error_description")] public string Message { get; set; }
    }

    public class ErrorApiException : Exception
    {
        public ErrorApiException(HttpStatusCode statusCode, ApiError apiError = null)
            : base(apiError?.Message ?? apiError?.Error ?? $"{(int)statusCode} {statusCode}")
        { StatusCode = statusCode; ApiError = apiError; }

        public HttpStatusCode StatusCode { get; }
        public ApiError ApiError { get; }
    }

    public class RateLimitApiException : ErrorApiException
    {
        public RateLimitApiException(ApiError apiError = null) : base((HttpStatusCode)429, apiError) { }
    }
}

namespace Auth0.AuthenticationApi
{
    public interface IAuthenticationApiClient : IDisposable
    {
        Uri BaseUri { get; }
        Task<AccessTokenResponse> GetTokenAsync(ResourceOwnerTokenRequest request, CancellationToken cancellationToken = default);
        Task<AccessTokenResponse> GetTokenAsync(RefreshTokenRequest request, CancellationToken cancellationToken = default);
    }

    public class AuthenticationApiClient : IAuthenticationApiClient
    {
        static readonly HttpClient Http = new();

        public AuthenticationApiClient(string domain) : this(new Uri(domain.Contains("://") ? domain : "https://" + domain)) { }

        public AuthenticationApiClient(Uri baseUri) => BaseUri = new Uri(baseUri.AbsoluteUri.TrimEnd('/') + "/");

        public Uri BaseUri { get; }

        public Task<AccessTokenResponse> GetTokenAsync(ResourceOwnerTokenRequest request, CancellationToken cancellationToken = default)
            => PostAsync(request, new() { ["grant_type"] = request.Realm == null ? "password" : "http://auth0.com/oauth/grant-type/password-realm", ["username"] = request.Username, ["password"] = request.Password, ["realm"] = request.Realm }, cancellationToken);

        public Task<AccessTokenResponse> GetTokenAsync(RefreshTokenRequest request, CancellationToken cancellationToken = default)
            => PostAsync(request, new() { ["grant_type"] = "refresh_token", ["refresh_token"] = request.RefreshToken }, cancellationToken);

        async Task<AccessTokenResponse> PostAsync(TokenRequestBase request, Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            form["client_id"] = request.ClientId;
            form["client_secret"] = request.ClientSecret;
            form["scope"] = request.Scope;
            form["audience"] = request.Audience;
            var fields = new List<KeyValuePair<string, string>>();
            foreach (var f in form) if (f.Value != null) fields.Add(f);
            using var response = await Http.PostAsync(new Uri(BaseUri, "oauth/token"), new FormUrlEncodedContent(fields), cancellationToken);
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            if (response.IsSuccessStatusCode) return JsonSerializer.Deserialize<AccessTokenResponse>(body);
            ApiError error = null;
            try { error = JsonSerializer.Deserialize<ApiError>(body); } catch (JsonException) { }
            if ((int)response.StatusCode == 429) throw new RateLimitApiException(error);
            throw new ErrorApiException(response.StatusCode, error);
        }

        public void Dispose() { }
    }
}
