/*
 * Backs the aftercare warranty screen for one purchase. Prepare stores the vehicle details and
 * checks for an add-on named "Aftercare-Warranty", then picks owned or not-owned wording for the
 * heading and title. When the view appears it logs a screen view. Each of the two commands logs an
 * event, then reads a value from configuration: a phone number to dial, or a terms address to open
 * in the in-app browser.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.Telephony;

namespace CustomerApp.ViewModels.Products;

public partial class AftercareWarrantyViewModel : ViewModelBase, IViewModel<Purchase>
{
    private readonly ITelephoneService _telephoneService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IConfigService _configService;

    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    private bool _hasAddon;

    [ObservableProperty]
    private string _aboutHeading = "About Aftercare Warranty";

    public AftercareWarrantyViewModel(INavigationService navigationService, IPreferences preferences, ITelephoneService telephoneService, IAnalyticsService analyticsService, IConfigService configService) : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
        _telephoneService = telephoneService;
        _configService = configService;

        Title = "My Aftercare Warranty";
    }

    public void Prepare(Purchase vehicle)
    {
        VehicleDetails = new VehicleDetails(vehicle);

        // A null purchase or a null add-ons list makes this false, and the name must match
        // exactly, including case.
        HasAddon = vehicle?.AddOns?.FirstOrDefault(a => a.Name == "Aftercare-Warranty") != null;

        AboutHeading = HasAddon ?
            "About your Aftercare warranty" :
            "About Aftercare Warranty";

        // This replaces the title set in the constructor, so the screen shows the wording that
        // matches the add-on only after Prepare has run.
        Title = HasAddon ? "My Aftercare Warranty" : "Aftercare Warranty";
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();

        _analyticsService.LogScreenView("ProductsAftercare");
    }

    [RelayCommand]
    public async Task CallToBookAppointment()
    {
        // The event is logged before the number is looked up, so it is recorded even when no
        // number is configured.
        _analyticsService.LogAppEvent("AftercareWarrantyCallNow");
        
        var phoneNumber = await _configService.GetStringAsync("aftercare_number");
        // If configuration returns null for the key, nothing is dialled and the command simply
        // ends.
        if(phoneNumber != null)
            _telephoneService.DialNumber(phoneNumber);
    }

    [RelayCommand]
    public async Task ViewTerms()
    {
        _analyticsService.LogAppEvent("ProductFindOutMoreAftercare-Warranty");

        var url = await _configService.GetStringAsync("aftercare_terms");
        await NavigationService.OpenInternalBrowser(url);
    }
}
