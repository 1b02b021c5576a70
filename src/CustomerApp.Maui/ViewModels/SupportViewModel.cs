/*
 * Backs a support and feedback form that collects a name, email, registration, issue and optional
 * details, with attribute-based validation on each field. ViewAppeared reads the logged-in flag
 * from preferences and fills the email from the security service, locking it when an address
 * exists. Submit validates the fields, checks connectivity, sends a SupportFormRequest and shows a
 * success or error popup, logging analytics events along the way. Prepare(true) preselects the App
 * feedback issue from the list built in the constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Attributes;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SecurityService;
using CustomerApp.Services.SupportService;
using Microsoft.Maui.Storage;
using System.ComponentModel.DataAnnotations;

namespace CustomerApp.ViewModels;

public sealed partial class SupportViewModel : ViewModelFormBase, IViewModel<bool>
{
    readonly ISupportService _supportService;
    readonly ISecurityService _securityService;
    readonly IAnalyticsService _analyticsService;

    [ObservableProperty]
    [Required(ErrorMessage = "Please enter your name")]
    string _name;

    [ObservableProperty]
    [Required(ErrorMessage = "Please enter your email")]
    [IsValidEmail(ErrorMessage = "Please enter a valid email address")]
    string _email;

    [ObservableProperty]
    bool _canEditEmail;

    /// <summary>
    /// The attribute receives the property name IsLoggedIn as a string, so renaming that property
    /// means changing this argument too.
    /// </summary>
    [ObservableProperty]
    [RequiredWhenLoggedIn("IsLoggedIn", ErrorMessage = "Please enter your registration")]
    string _registration;

    /// <summary>
    /// Changing the issue raises a change for MoreDetailsSubLabel, so the optional marker updates
    /// at once.
    /// </summary>
    [ObservableProperty]
    [Required(ErrorMessage = "Please select an issue")]
    [NotifyPropertyChangedFor(nameof(MoreDetailsSubLabel))]
    SupportIssue _issue;

    [ObservableProperty]
    [MoreDetailsRequired(nameof(DetailRequired), ErrorMessage = "Please enter more details")]
    string? _otherDetails;

    [ObservableProperty]
    IList<SupportIssue> _availableIssues;

    [ObservableProperty]
    bool _isLoggedIn;

    /// <summary>
    /// Null while no issue is selected.
    /// </summary>
    public bool? DetailRequired => Issue?.DetailRequired;

    public SupportViewModel(INavigationService navigationService, ISupportService supportService,
        ISecurityService securityService, IPreferences preferences, IAnalyticsService analyticsService)
        : base(navigationService, preferences)
    {
        _supportService = supportService;
        _securityService = securityService;
        _analyticsService = analyticsService;
        // The issue list is built once per instance here, so Prepare can search it before the view
        // appears.
        _availableIssues = GetSupportIssues();

        Title = "Support & feedback";
    }

    /// <summary>
    /// The ?? binds before ?:, so a null issue counts as false: "Other" gives an empty label, while
    /// no issue or "App feedback"'s neighbours marked false give "(optional)".
    /// </summary>
    public string MoreDetailsSubLabel => Issue?.DetailRequired ?? false ? string.Empty : "(optional)";
    /// <summary>
    /// These actions are assigned by the view, and the focus commands call them with ?. so an
    /// unassigned action does nothing.
    /// </summary>
    public Action FocusOnNameAction { get; set; }
    public Action FocusOnEmailAction { get; set; }
    public Action FocusOnRegistrationAction { get; set; }
    public Action FocusOnIssueAction { get; set; }

    public void Prepare(bool isAppFeedback)
    {
        if (isAppFeedback)
        {
            // First throws if no title matches, so this string must match the entry in
            // GetSupportIssues exactly.
            Issue = AvailableIssues.First(i => i.Title == "App feedback");
        }
    }

    public override void ViewAppeared()
    {
        _analyticsService.LogAppEvent("SupportFormLaunched");

        // Reads the "IsLoggedInKey" preference, treating a missing value as logged out.
        IsLoggedIn = BasePreferences.Get("IsLoggedInKey", false);

        if (IsLoggedIn)
        {
            var email = _securityService.GetEmailAddress();
            // A logged-in user with a stored address gets it filled in and locked, while an empty
            // or null address leaves the field editable.
            CanEditEmail = string.IsNullOrEmpty(email);
            Email = email;
        }
        else
        {
            // Signed-out users always type their own email, and any value already in Email is left
            // as it is.
            CanEditEmail = true;
        }

        base.ViewAppeared();
    }

    public void ValidateErrors()
    {
        ValidateAllProperties();
    }

    [RelayCommand]
    void FocusOnEmail()
    {
        FocusOnEmailAction?.Invoke();
    }

    [RelayCommand]
    void FocusOnRegistration()
    {
        FocusOnRegistrationAction?.Invoke();
    }

    [RelayCommand]
    void FocusOnIssue()
    {
        FocusOnIssueAction?.Invoke();
    }

    [RelayCommand]
    async Task Submit()
    {
        // Validation runs before the connectivity check, so field errors show even when offline.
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

        // Issue is non-null here because the Required check passed, and null registration or
        // details are sent as empty strings.
        var requestPayload = new SupportFormRequest
        {
            CustomerName = Name,
            EmailAddress = Email,
            VehicleRegistration = Registration ?? string.Empty,
            IssueType = Issue.Title,
            Description = OtherDetails ?? string.Empty,
        };

        var response = await _supportService.SubmitSupportForm(requestPayload);
        if (response.Success)
        {
            _analyticsService.LogAppEvent("SupportFormSubmitSuccess");
            await NavigationService.ShowSuccessPopup(string.Empty, "Your support enquiry has been successfully submitted");
            await GoBackAsync();
        }
        else
        {
            _analyticsService.LogAppEvent("SupportFormSubmitFailure");

            // On failure the form stays open with its entries, so the user can retry.
            await NavigationService.ShowErrorPopup(
         string.Empty, "Your support request could not be submitted at this time, please try again later");
        }
    }

    [RelayCommand]
    async Task GoBackAsync()
    {
        _analyticsService.LogAppEvent("SupportFormCancelled");
        await NavigationService.PopAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The list order is the order the issues are offered, and only the last two require more
    /// details.
    /// </summary>
    List<SupportIssue> GetSupportIssues()
    {
        return new List<SupportIssue>()
        {
            new SupportIssue
            {
                Title = "I can't see my vehicle and it's been more than 48 hours since I collected my car",
                DetailRequired = false,
            },
            new SupportIssue
            {
                Title = "I accidentally deleted my vehicle",
                DetailRequired = false,
            },
            new SupportIssue
            {
                Title = "My mileage is incorrect and I can't change it",
                DetailRequired = false,
            },
            new SupportIssue
            {
                Title = "My service month/miles are incorrect",
                DetailRequired = false,
            },
            new SupportIssue
            {
                Title = "I'm having trouble logging in",
                DetailRequired = false,
            },
            new SupportIssue
            {
                Title = "I don't have an SelneVo account",
                DetailRequired = false,
            },
            new SupportIssue
            {
                Title = "App feedback",
                DetailRequired = true,
            },
            new SupportIssue
            {
                Title = "Other",
                DetailRequired = true,
            },
        };
    }
}
