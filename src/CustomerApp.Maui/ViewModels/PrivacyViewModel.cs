/*
 * Backs a privacy popup. It supplies a fixed list of the kinds of data collected, and exposes
 * toolkit-generated commands from the [RelayCommand] methods. Those commands open the cookies page
 * in an in-app browser, start an email to one of two addresses, or close the popup through the
 * navigation service from the base class.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Helpers;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class PrivacyViewModel : ViewModelBase
{
    private readonly IAnalyticsService _analyticsService;

    public PrivacyViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPreferences preferences)
        : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
    }

    /// <summary>
    /// Builds a new array on every read, so each binding that queries this property gets a fresh
    /// instance holding the same three entries.
    /// </summary>
    public IEnumerable<string> InformationCollected => new string[]
    {
        "Information about your vehicle, such as servicing data, MOT data and it’s mileage.",
        "Your location, so you’ll always know how to reach your nearest Northgate Motors.",
        "Information on how you use this app."
    };

    [RelayCommand]
    public async Task OpenHereTapped()
    {
        await NavigationService.OpenInternalBrowser("https://www.northgatemotors.example/cookies");
    }

    [RelayCommand]
    public void EmailDeletionTapped()
    {
        EmailHelper.SendEmail("customer.services@northgatemotors.example");
    }

    [RelayCommand]
    public void EmailPrivacyTapped()
    {
        EmailHelper.SendEmail("website.privacy@northgatemotors.example");
    }

    [RelayCommand]
    public async Task CloseTapped()
    {
        await NavigationService.ClosePopupAsync();
    }
}
