/*
 * Shows an Autocare warranty screen for a purchased vehicle, filled in by Prepare before display.
 * Prepare checks the purchase's add-ons to decide whether the warranty is owned, then loads the
 * claim-limit text from config in the background. ViewAppeared records a screen view. Each relay
 * command logs an analytics event, then reads a phone number or terms URL from config to dial it
 * or open it.
 */
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.Telephony;

namespace CustomerApp.ViewModels.Products;

public partial class AutocareWarrantyViewModel : ViewModelBase, IViewModel<Purchase>
{
    private readonly ITelephoneService _telephoneService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IConfigService _configService;

    [ObservableProperty]
    private VehicleDetails? _vehicleDetails;

    [ObservableProperty]
    private DateTime? _warrantyPurchaseDate;

    [ObservableProperty]
    private bool _hasAddon;

    [ObservableProperty]
    private string _claimText = string.Empty;

    [ObservableProperty]
    private string _aboutHeading = "About Autocare Warranty";

    public AutocareWarrantyViewModel(INavigationService navigationService, IPreferences preferences, ITelephoneService telephoneService, IConfigService configService, IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
        _telephoneService = telephoneService;
        _configService = configService;

        Title = "My Autocare Warranty";
    }

    public void Prepare(Purchase vehicle)
    {
        VehicleDetails = new VehicleDetails(vehicle);

        // Only an add-on named exactly "Autocare-Type" counts; a null purchase or add-on list
        // leaves addOn null, so HasAddon is false and the purchase date is null.
        var addOn = vehicle?.AddOns?.FirstOrDefault(a => a.Name == "Autocare-Type");
        HasAddon = addOn != null;

        AboutHeading = HasAddon ?
            "About your Autocare warranty" :
            "About Autocare Warranty";

        WarrantyPurchaseDate = addOn?.PurchaseDate;

        // This runs without being awaited, so Prepare returns before ClaimText changes.
        Task.Run(async () =>
        {
            var autocaseClaimLimit = await _configService.GetNumberAsync("autocare_claim_limit");
            // A limit of zero leaves ClaimText empty; otherwise the "£#" format prints the number
            // rounded with no decimals, so 1500 shows as £1500.
            if (autocaseClaimLimit != 0)
                ClaimText = $"Autocare® provides a {autocaseClaimLimit:£#} claim limit* and ensures that you are covered against the unexpected mechanical and electrical breakdown of key vehicle components.";
        }).SafeFireAndForget();
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();

        _analyticsService.LogScreenView("ProductsAutocare");
    }

    [RelayCommand]
    public async Task CallToBookAppointment()
    {
        _analyticsService.LogAppEvent("AutocareMakeClaim");

        var phoneNumber = await _configService.GetStringAsync("autocare_number");
        // A missing config value skips dialling, while the event above is logged either way.
        if (phoneNumber != null)
            _telephoneService.DialNumber(phoneNumber);
    }

    [RelayCommand]
    public async Task ViewTerms()
    {
        _analyticsService.LogAppEvent("ProductFindOutMoreAutocare-Type");
        var url = await _configService.GetStringAsync("autocare_terms");
        await NavigationService.OpenInternalBrowser(url);
    }
}
