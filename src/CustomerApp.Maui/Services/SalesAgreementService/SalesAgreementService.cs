// Downloads a purchase's sales agreement PDF into the app's documents folder.
using CustomerApp.Helpers;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.Services.AuthenticationService;

namespace CustomerApp.Services.SalesAgreementService;

public interface ISalesAgreementService
{
    Task<string?> GetSalesAgreement(string orderId);
}

public class SalesAgreementService : BaseApiService, ISalesAgreementService
{
    public SalesAgreementService(IAuthenticationService authenticationService, IAnalyticsService analyticsService)
        : base(authenticationService, analyticsService)
    {
    }

    public async Task<string?> GetSalesAgreement(string orderId)
    {
        var result = await RemoteRequestAsync<HttpResponseMessage>(() => Api.FetchSalesAgreement(orderId));
        if (!result.Success || result.Value is null)
        {
            return null;
        }

        var path = Path.Combine(DocumentPathHelper.GetDocumentPath(), $"Example Motors Service Agreement ({orderId}).pdf");
        await File.WriteAllBytesAsync(path, await result.Value.Content.ReadAsByteArrayAsync());
        return path;
    }
}
