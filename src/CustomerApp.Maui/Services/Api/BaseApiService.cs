/*
 * Wraps calls to a Refit-generated gateway client so that callers get a Result or Status value
 * instead of exceptions or raw responses. The constructor builds the client once. It uses
 * System.Text.Json content serialization, sends through a LoggingHttpClientHandler and takes the
 * authorization header from the authentication service. RemoteRequestAsync runs a request supplied
 * by the caller and retries once on 401 when authentication is expected. It maps the outcome to an
 * ApiErrorType and reports most failures to the analytics service. The non-generic overload reuses
 * that path for requests whose body is not needed.
 */
using CustomerApp.Enums;
using CustomerApp.Exceptions;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.AuthenticationService;
using Polly;
using Polly.Retry;
using Refit;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApp.Services.Api;

public abstract class BaseApiService
{
    protected readonly IAnalyticsService AnalyticsService;

    protected BaseApiService(IAuthenticationService authenticationService, IAnalyticsService analyticsService)
    {
        AnalyticsService = analyticsService;
        var jsonSerializerSettings = new JsonSerializerOptions();
        jsonSerializerSettings.Converters.Add(new JsonStringEnumConverter());

        // The header getter runs for each request Refit sends, so a retried call asks the
        // authentication service for a token again.
        var refitSettings = new RefitSettings
        {
            ContentSerializer = new SystemTextJsonContentSerializer(),
            HttpMessageHandlerFactory = () => new LoggingHttpClientHandler(),
            AuthorizationHeaderValueGetter = async (_, _) => await authenticationService.GetValidAccessTokenAsync()
        };
        Api = RestService.For<IApi>("https://mobile.dealer.example/mobile-gateway/", refitSettings);
    }

    protected IApi Api { get; init; }

    public async Task<Result<T?>> RemoteRequestAsync<T>(Func<Task<ApiResponse<T>>> task, bool hasAuth = true, CancellationToken cancellationToken = default)
    {
        try
        {
            ApiResponse<T?> result;
            if (hasAuth)
            {
                var retryPolicy = OAuthRetryPolicy<T>();

                // A 401 makes Polly invoke task once more; if the second attempt also returns 401,
                // that response is kept and handled below like any other failure.
                result = await retryPolicy.ExecuteAsync(async ct => await task(), cancellationToken).ConfigureAwait(false);
            }
            else
            {
                result = await task();
            }

            // A 2xx status with a non-null Error, such as a body that failed to deserialize, is
            // not a success: it reaches the switch with status 200 and maps to UnknownError.
            if (result.IsSuccessStatusCode && result.Error is null)
            {
                return new Result<T?>(result.Content, ApiErrorType.None);
            }

            // A 404 is not reported to analytics but still ends as UnknownError.
            if (result.StatusCode is not HttpStatusCode.NotFound)
            {
                AnalyticsService.TrackException(result.Error!, new Dictionary<string, string> { { "Request Url", result.RequestMessage?.RequestUri?.AbsoluteUri ?? string.Empty } });
            }

            return result.StatusCode switch
            {
                HttpStatusCode.Unauthorized => new Result<T?>(success: false, ApiErrorType.Unauthorized, result.Error.InnerException),
                HttpStatusCode.InternalServerError => new Result<T?>(success: false, ApiErrorType.ServerError, result.Error.InnerException),
                _ => new Result<T?>(success: false, ApiErrorType.UnknownError, result.Error.InnerException)
            };
        }
        catch (WebException)
        {
            return new Result<T?>(success: false, ApiErrorType.Internet);
        }
        catch (HttpRequestException)
        {
            return new Result<T?>(success: false, ApiErrorType.Internet);
        }
        catch (OperationCanceledException)
        {
            // HttpClient timeouts arrive as TaskCanceledException, a subclass, so they are also
            // returned as Cancelled.
            return new Result<T?>(success: false, ApiErrorType.Cancelled);
        }
        catch (LoggedOutException lgoExc)
        {
            AnalyticsService.TrackException(lgoExc);
        }
        catch (Exception exc)
        {
            AnalyticsService.TrackException(exc);
        }

        // Reached only after a LoggedOutException or another unexpected exception has been
        // tracked; both end as UnknownError with no exception attached.
        return new Result<T?>(success: false, ApiErrorType.UnknownError);
    }

    public async Task<Status> RemoteRequestAsync(Func<Task<ApiResponse<HttpResponseMessage>>> task, bool hasAuth = true, CancellationToken cancellationToken = default)
    {
        // Using HttpResponseMessage as T lets the generic path do all retrying and mapping; only
        // Success, ErrorType and Exception are carried over.
        var result = await RemoteRequestAsync<HttpResponseMessage>(task, hasAuth, cancellationToken);

        return new Status(result.Success, result.ErrorType, result.Exception);
    }

    /// <summary>
    /// A new policy is built on each call. Only an Unauthorized status triggers the retry, so there
    /// are at most two attempts, and thrown exceptions go straight to the catch blocks.
    /// </summary>
    private AsyncRetryPolicy<ApiResponse<T>> OAuthRetryPolicy<T>() => Policy.HandleResult<ApiResponse<T>>(response => response.StatusCode == HttpStatusCode.Unauthorized).RetryAsync(retryCount: 1);
}
