// Asks for an account's deletion through the support form, with the reason picked on the page.
using System.ComponentModel.DataAnnotations;
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SecurityService;
using CustomerApp.Services.SupportService;

namespace CustomerApp.ViewModels;

public sealed partial class DeleteAccountViewModel : ViewModelFormBase
{
    private readonly ISupportService _supportService;
    private readonly ISecurityService _securityService;

    [ObservableProperty]
    [Required(ErrorMessage = "Please select a reason")]
    private SupportIssue? _issue;

    [ObservableProperty]
    private string? _otherDetails;

    public DeleteAccountViewModel(INavigationService navigationService, IPreferences preferences, ISupportService supportService, ISecurityService securityService)
        : base(navigationService, preferences)
    {
        _supportService = supportService;
        _securityService = securityService;
        Title = "Delete account";
    }

    public IList<SupportIssue> AvailableIssues { get; } = new[]
    {
        new SupportIssue { Title = "I no longer own a SelneVo car" },
        new SupportIssue { Title = "I don't use the app" },
        new SupportIssue { Title = "Something else", DetailRequired = true }
    };

    [RelayCommand]
    private async Task Submit()
    {
        ValidateAllProperties();
        if (HasErrors)
        {
            return;
        }

        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        IsBusy = true;
        var email = _securityService.GetEmailAddress();
        var status = await _supportService.SubmitSupportForm(new SupportFormRequest
        {
            CustomerName = email,
            EmailAddress = email,
            VehicleRegistration = string.Empty,
            IssueType = $"Account deletion: {Issue!.Title}",
            Description = OtherDetails ?? string.Empty,
            SupportFormType = SupportFormType.AccountDeletion
        });
        IsBusy = false;

        if (status.Success)
        {
            await NavigationService.ShowSuccessPopup(string.Empty, "Your request to delete your account has been sent");
            await NavigationService.PopAsync();
        }
        else
        {
            await NavigationService.ShowErrorPopup(string.Empty, "Your request could not be sent at this time, please try again later");
        }
    }
}
