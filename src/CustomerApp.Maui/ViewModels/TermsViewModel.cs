/*
 * Drives the terms screen, which the user must get past to enter the app. AcceptedTerms tracks the
 * tick box, and TermsErrorVisible shows the validation message when the box is unticked after a
 * tap or a Continue attempt. Continue saves acceptance and turns analytics on, and only then
 * enters the app.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Helpers;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public partial class TermsViewModel : ViewModelBase
{
    private readonly IAnalyticsService _analyticsService;

    /// <summary>
    /// The toolkit generates observable TermsErrorVisible and AcceptedTerms properties from these
    /// fields, and the code below uses only those properties.
    /// </summary>
    [ObservableProperty] private bool _termsErrorVisible;
    [ObservableProperty] private bool _acceptedTerms;

    public TermsViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPreferences preferences) : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
    }
    
    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("T&Cs");
    }

    [RelayCommand]
    private void Continue()
    {
        // Without acceptance, the error is shown and nothing is saved or navigated.
        if (!AcceptedTerms)
        {
            TermsErrorVisible = true;
            return;
        }

        // Accepting the terms also stores analytics as enabled. The refresh comes after both
        // writes, so it runs with the new values already stored.
        BasePreferences.Set("AcceptedTerms", true);
        BasePreferences.Set("AnalyticsStatus", true);
        _analyticsService.RefreshAnalyticsSettings();
        NavigationService.EnterApp();
    }

    [RelayCommand]
    public async Task ShowTerms()
    {
        await NavigationService.NavigateToPopupAsync<TermsOfUseViewModel>();
    }

    [RelayCommand]
    public async Task ShowPrivacy()
    {
        await NavigationService.NavigateToPopupAsync<PrivacyViewModel>();
    }

    /// <summary>
    /// Sets the error flag from the box state: unticked shows it and ticked hides it.
    /// </summary>
    [RelayCommand]
    public void AcceptedTermsChanged()
    {
        if (!AcceptedTerms)
        {
            TermsErrorVisible = true;
            return;
        }

        TermsErrorVisible = false;
    }

    [RelayCommand]
    public void AcceptedTermsGridTapped()
    {
        // A tap anywhere on the row flips the box and then re-runs the error check. For example,
        // going from ticked to unticked shows the error.
        AcceptedTerms = !AcceptedTerms;
        AcceptedTermsChanged();
    }

    [RelayCommand]
    public void EmailUsTapped()
    {
        EmailHelper.SendEmail("app.feedback@northwaymotors.example");
    }
    }
