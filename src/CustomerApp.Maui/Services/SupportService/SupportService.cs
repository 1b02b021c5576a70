// Sends the support form and the missed-charge feedback to the dealer's support endpoint.
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.SecurityService;

namespace CustomerApp.Services.SupportService;

public interface ISupportService
{
    Task<Status> SubmitSupportForm(SupportFormRequest request);
    Task<Status> SendMissedChargedFeedback(string feedback, string registration);
}

public class SupportService : BaseApiService, ISupportService
{
    private readonly ISecurityService _securityService;

    public SupportService(IAuthenticationService authenticationService, IAnalyticsService analyticsService, ISecurityService securityService)
        : base(authenticationService, analyticsService)
    {
        _securityService = securityService;
    }

    public Task<Status> SubmitSupportForm(SupportFormRequest request) => RemoteRequestAsync(() => Api.SubmitSupportForm(request));

    public Task<Status> SendMissedChargedFeedback(string feedback, string registration)
    {
        var email = _securityService.GetEmailAddress();
        var request = new SupportFormRequest
        {
            CustomerName = email,
            EmailAddress = email,
            VehicleRegistration = registration,
            IssueType = "Missed charge session",
            Description = feedback,
            SupportFormType = SupportFormType.MissedChargeFeedback
        };
        return SubmitSupportForm(request);
    }
}
