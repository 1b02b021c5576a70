/*
 * An HTTP message handler that sits in front of an HttpClientHandler and adjusts each outgoing
 * request before passing it on. SendAsync rewrites the address through ServerAddress, which can
 * redirect traffic to a server named by the CUSTOMERAPP_SERVER environment variable. It also
 * strips an Authorization header that carries no credential. The class also holds a console
 * logging routine that prints request and response details under a shared id. It hides the
 * Authorization value and reads only bodies whose content type looks textual. A further routine
 * stores canned valuation responses keyed by address when preferences ask for them.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;

namespace CustomerApp.Services.Api;

public class LoggingHttpClientHandler : DelegatingHandler
{
    /// <summary>
    /// Matched as substrings of the lowercased Content-Type, so "application/json; charset=utf-8"
    /// counts as text through "json".
    /// </summary>
    private readonly string[] _types = new[] { "html", "text", "xml", "json", "txt", "x-www-form-urlencoded" };

    /// <summary>
    /// Keyed by absolute address; Dictionary.Add throws ArgumentException if the same address is
    /// added twice.
    /// </summary>
    private readonly Dictionary<Uri, HttpResponseMessage> _fakedResponses = new Dictionary<Uri, HttpResponseMessage>();

    /// <summary>
    /// Without an inner handler, requests go to a new HttpClientHandler.
    /// </summary>
    public LoggingHttpClientHandler(HttpMessageHandler? innerHandler = null)
        : base(innerHandler ?? new HttpClientHandler())
    {
    }

    public static string ServerAddress(string url) => Environment.GetEnvironmentVariable("CUSTOMERAPP_SERVER") is { Length: > 0 } server ? server.TrimEnd('/') + "/" + url.Split("://", 2)[^1] : url;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // RequestUri must be set before this handler runs; the rewrite happens before any header
        // check.
        request.RequestUri = new Uri(ServerAddress(request.RequestUri!.AbsoluteUri));
        if (request.Headers.Contains("Authorization"))
        {
            // A header such as "Bearer" with an empty or blank token is dropped, so the request
            // goes out with no credentials at all rather than an empty one.
            if (string.IsNullOrWhiteSpace(request.Headers.Authorization?.Parameter))
            {
                request.Headers.Remove("Authorization");
            }
        }
        return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }

    private void AddValuationsFakeResponse()
    {
        // Nothing is stored unless the ShowDummyValuation preference is true; ShowValuationPromo
        // then chooses between the two bodies.
        if (Preferences.Get("ShowDummyValuation", false))
        {
            var responseMessage = new HttpResponseMessage(HttpStatusCode.OK);

            if (Preferences.Get("ShowValuationPromo", false))
            {
                responseMessage.Content =
                    new StringContent("{\"result\": {\"valuation\": 21922.0," +
                                      "\"promotionalBonus\": 500.0," +
                                      "\"promotionalCode\": \"ADD500\"," +
                                      "\"appraisalSessionId\": \"77ae0819-95cf-46d2-0066-08db71845411\"," +
                                      "\"promotionAppliedToValuation\": true," +
                                      "\"valuationBeforePromotion\": 21422.0, " +
                                      "\"promotionStartDate\": \"2023-01-01T00:00:00\", " +
                                      "\"promotionEndDate\": \"2023-01-31T23:59:59\", " +
                                      "\"valuationValidUntil\": \"2023-01-07T23:59:59\", " +
                                      "\"mileageUsedForValuation\": 12345.0, " +
                                      "\"CampaignTermsConditionsUrl\": \"https://www.dealer.example/sell-my-car/terms_and_conditions\", " +
                                      "\"ValuationsAssumptionsUrl\": \"https://www.dealer.example/sell-my-car/terms_and_conditions\", " +
                                      "\"PromoCodeAdditionalTerms\": \"This only applies when part exchanging.\" " +
                                      "} }", Encoding.UTF8,
                        "application/json");
            }
            else
            {
                responseMessage.Content =
                    new StringContent("{\"result\": {\"valuation\": 21922.0," +
                                      "\"promotionalBonus\": 0.0," +
                                      "\"appraisalSessionId\": \"77ae0819-95cf-46d2-0066-08db71845411\"," +
                                      "\"promotionAppliedToValuation\": false," +
                                      "\"valuationBeforePromotion\": 21922.0, " +
                                      "\"mileageUsedForValuation\": 12345.0, " +
                                      "\"valuationValidUntil\": \"2023-01-07T23:59:59\", " +
                                      "\"ValuationsAssumptionsUrl\": \"https://www.dealer.example/sell-my-car/terms_and_conditions\" " +
                                      "} }", Encoding.UTF8,
                        "application/json");
            }

            _fakedResponses.Add(new Uri("https://mobile.dealer.example/mobile-gateway/valuations"), responseMessage);
        }
    }

    private async Task<HttpResponseMessage> LoggedSendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        #region Request

        // One id ties the request block to its response block in the console output, even when
        // calls interleave.
        var id = Guid.NewGuid().ToString();
        var msg = $"[{id} -   Request]";
        var reqUri = request.RequestUri;

        Console.WriteLine(msg + "========Start==========");
        Console.WriteLine($"{msg} {request.Method} {reqUri?.PathAndQuery} {reqUri!.Scheme}/{request.Version}");
        Console.WriteLine($"{msg} Host: {reqUri.Scheme}://{reqUri.Host}");

        foreach (var (key, values) in request.Headers)
        {
            Console.WriteLine($"{msg} {key}: {FormatHeaderValues(key, values)}");
        }

        var c = request.Content;
        if (c != null)
        {
            foreach (var (key, values) in c.Headers)
            {
                Console.WriteLine($"{msg} {key}: {string.Join(", ", values)}");
            }

            // The body is read only for StringContent or a textual Content-Type; other content is
            // logged by headers alone.
            if (c is StringContent
                || IsTextBasedContentType(request.Headers)
                || IsTextBasedContentType(c.Headers))
            {
                var reqContent = await c.ReadAsStringAsync();

                Console.WriteLine(msg + " Content:");
                Console.WriteLine(msg + " " + reqContent + "...");
            }
        }

        var startTime = DateTime.UtcNow;
        // The duration covers only the inner handler's send, not the logging around it.
        var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        var endTime = DateTime.UtcNow;
        Console.WriteLine($"{msg} Duration: {endTime - startTime}");
        Console.WriteLine(msg + "==========End==========");

        #endregion

        #region Response

        msg = $"[{id} - Response]";
        Console.WriteLine(msg + "=========Start=========");
        // The scheme printed is the request's, since a response carries no URI of its own.
        Console.WriteLine($"{msg} {reqUri.Scheme.ToUpper()}/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}");

        foreach (var (key, values) in response.Headers)
        {
            Console.WriteLine($"{msg} {key}: {string.Join(", ", values)}");
        }

        if (response.Content != null)
        {
            foreach (var (key, values) in response.Content.Headers)
            {
                Console.WriteLine($"{msg} {key}: {string.Join(", ", values)}");
            }

            // The second duration measures how long reading the response body as a string takes.
            if (response.Content is StringContent || IsTextBasedContentType(response.Headers) || IsTextBasedContentType(response.Content.Headers))
            {
                startTime = DateTime.UtcNow;
                var responseContent = await response.Content.ReadAsStringAsync();
                endTime = DateTime.UtcNow;

                Console.WriteLine(msg + " Content:");
                Console.WriteLine(msg + " " + responseContent + "...");
                Console.WriteLine($"{msg} Duration: {endTime - startTime}");
            }
        }

        Console.WriteLine(msg + "==========End==========");

        return response;

        #endregion
    }

    /// <summary>
    /// Compared case-insensitively, so "authorization" is hidden as well.
    /// </summary>
    private static string FormatHeaderValues(string key, IEnumerable<string> values) =>
        string.Equals(key, "Authorization", StringComparison.OrdinalIgnoreCase)
            ? "[ REDACTED ]"
            : string.Join(", ", values);

    private bool IsTextBasedContentType(HttpHeaders headers)
    {
        if (!headers.TryGetValues("Content-Type", out var values))
            return false;

        // Multiple Content-Type values are joined with spaces and lowercased before the substring
        // match; a missing header means not text.
        var header = string.Join(" ", values).ToLowerInvariant();

        return _types.Any(t => header.Contains(t));
    }
}
