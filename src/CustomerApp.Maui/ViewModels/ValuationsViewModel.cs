/*
 * Drives the screen that values a customer's vehicle. Prepare must be called first: it stores the
 * vehicle and either shows a cached valuation right away or seeds the previous mileage for the
 * entry field. The submit command validates the entered mileage, sends it to the gateway and then
 * requests a valuation. ShowValuation turns the result into display text or shows an error popup.
 * HasValuation switches the same command from requesting a valuation to opening car search, and a
 * successful mileage update sends a dashboard-refresh message.
 */
using CustomerApp.Attributes;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Resources.Strings;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.UI;
using CustomerApp.Services.ValuationService;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace CustomerApp.ViewModels;

public partial class ValuationsViewModel : ViewModelFormBase, IViewModel<Purchase>
{
    #region Service Injection
    readonly IUserInputService _userInputService;
    readonly IValuationService _valuationService;
    readonly IGatewayService _gatewayService;
    readonly IMessenger _messenger;
    readonly IAnalyticsService _analyticsService;
    #endregion

    #region Class Variables
    /// <summary>
    /// Set only in Prepare; every command reads its VehicleId, so commands assume Prepare has
    /// already run.
    /// </summary>
    Purchase _vehicle;
    [ObservableProperty]
    VehicleDetails? _vehicleDetails;
    [ObservableProperty]
    double valuation;
    [ObservableProperty]
    double previousMileage;
    [ObservableProperty]
    DateTime previousMileageDate;
    [ObservableProperty]
    bool hasValuation;
    [ObservableProperty]
    bool promotionAppliedToValuation;

    [ObservableProperty]
    [ValidMileageEntry(nameof(PreviousMileage), IsValuation = true)]
    double? currentMileage;

    [ObservableProperty]
    string getValuationButtonLabel = "Get your valuation";
    [ObservableProperty]
    string campaignTermsConditionsUrl;
    [ObservableProperty] 
    string valuationsAssumptionsUrl;
    [ObservableProperty]
    string validUntilText = string.Empty;
    [ObservableProperty]
    string valuationBeforePromotion = string.Empty;
    [ObservableProperty]
    string promotionalCodeAppliedText = string.Empty;
    [ObservableProperty]
    string promotionsTermsConditions = string.Empty;
    [ObservableProperty]
    string promotionBonusText = string.Empty;
    [ObservableProperty]
    string promotionCodeBonusText = string.Empty;
    [ObservableProperty]
    string promotionsValidPeriod = string.Empty;
    #endregion

    public ValuationsViewModel(
        INavigationService navigationService,
        IPreferences preferences,
        IUserInputService userInputService,
        IValuationService valuationService,
        IGatewayService gatewayService,
        IMessenger messenger,
        IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _userInputService = userInputService;
        _valuationService = valuationService;
        _gatewayService = gatewayService;
        _messenger = messenger;
        Title = "Get a valuation";
        _analyticsService = analyticsService;
    }

    public void Prepare(Purchase vehicle)
    {
        _vehicle = vehicle;
        VehicleDetails = new VehicleDetails(vehicle);

        // A cached valuation for this vehicle skips the mileage entry step completely.
        var cachedValuation = _valuationService.GetCachedValuation(_vehicle.VehicleId);

        if (cachedValuation != null)
        {
            // Discarded task: with non-null data, ShowValuation never reaches an await, so it
            // finishes before Prepare returns.
            _ = ShowValuation(cachedValuation);
            return;
        }            

        PreviousMileage = vehicle.ReportedMileage;
        // Falls back to the current time when the vehicle has no reported mileage date.
        PreviousMileageDate = vehicle.ReportedMileageDate ?? DateTime.Now;

        // Clears any earlier entry, so submitting without typing gives the "not numeric" error.
        CurrentMileage = null;
    }

    #region Overridden Methods

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("Valuations");
    }
    #endregion

    #region Command Methods
    
    [RelayCommand]
    public async Task SubmitValuationMileageAsync()
    {
        // Once a valuation is showing, the button label reads "Find your next car" and the same
        // command navigates to search.
        if (HasValuation)
        {
            _analyticsService.LogAppEvent("ValuationSummaryFindCar");
            // Find my next car
            await NavigationService.NavigateToAsync<SearchScanViewModel>();
            return;
        }

        // Runs attribute validation on every property, including the mileage rule, and fills
        // HasErrors.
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

        GetValuationButtonLabel = "Getting your valuation";
        IsBusy = true;
        _userInputService.HideKeyboard();

        ValuationData valuationData = null;

        // CurrentMileage is non-null once validation passes; the fractional part is truncated, so
        // 12345.9 becomes 12345.
        var mileage = (int)(CurrentMileage ?? 0);

        // A valuation is only requested after the gateway accepts the mileage. If the update
        // fails, valuationData stays null and the error popup is shown.
        if (await UpdateMileage(mileage))
        {
            var valuationResponse = await _valuationService.GetValuation(_vehicle.VehicleId, _vehicle.DisplayRegistration, mileage);
            
            if (valuationResponse?.Result != null)
                valuationData = valuationResponse?.Result;
        }

        // Called on every path past this point, so IsBusy and the button label are always reset.
        await ShowValuation(valuationData);
    }

    /// <summary>
    /// Fills every display property from the data, or shows an error popup when the data is null,
    /// and then sets the button label from HasValuation.
    /// </summary>
    private async Task ShowValuation(ValuationData valuationData)
    {
        if (valuationData != null)
        {
            HasValuation = true;
            Title = "Your valuation";
            Valuation = valuationData.Valuation;
            
            CampaignTermsConditionsUrl = valuationData.CampaignTermsConditionsUrl;
            ValuationsAssumptionsUrl = valuationData.ValuationsAssumptionsUrl;

            ValidUntilText = $"This offer is valid until {DateTimeHelper.DateOutput(valuationData.ValuationValidUntil, DateTimeFormat.FullMonthDate)} and based on a mileage of {valuationData.MileageUsedForValuation}.";

            PromotionAppliedToValuation = valuationData.PromotionAppliedToValuation;

            // Promotion texts are only filled when a promotion applies; otherwise they keep their
            // earlier values.
            if (PromotionAppliedToValuation)
            {
                // Promotions
                ValuationBeforePromotion = $"Was £{valuationData.ValuationBeforePromotion:N0}";
                PromotionalCodeAppliedText = valuationData.PromotionalCode + " code applied";

                PromotionBonusText = $"extra £{valuationData.PromotionalBonus:N0} ";
                PromotionCodeBonusText = "from our " + valuationData.PromotionalCode + " promotion.**";

                PromotionsTermsConditions = "**" + valuationData.PromoCodeAdditionalTerms + " Terms and conditions apply";

                // The valid-period text needs both dates; if either is missing,
                // PromotionsValidPeriod is not changed.
                if (valuationData.PromotionStartDate.HasValue && valuationData.PromotionEndDate.HasValue)
                {
                    PromotionsValidPeriod = $"{valuationData.PromotionalCode} promotion is valid from {DateTimeHelper.DateOutput(valuationData.PromotionStartDate, DateTimeFormat.FullDate)} until {DateTimeHelper.DateOutput(valuationData.PromotionEndDate, DateTimeFormat.FullDate)}";
                }
            }
        }
        else
        {
            await NavigationService.ShowErrorPopup("Unable to get valuation", "There was a problem getting a valuation. Please try again later.");
        }

        IsBusy = false;
        // Because HasValuation is never reset to false here, a failed request after a success
        // still leaves the "Find your next car" label.
        GetValuationButtonLabel = HasValuation ? "Find your next car" : "Get your valuation";
    }

    async Task<bool> UpdateMileage(int mileage)
    {
        // Persists the new mileage for the vehicle before any valuation is requested.
        Status mileageStatus = await _gatewayService.UpdateMileage(_vehicle.VehicleId, mileage);

        if (mileageStatus.Success)
        {
            // Sends the dashboard refresh only after a successful update, so other screens see the
            // new mileage.
            RefreshDashboard();
        }

        return mileageStatus.Success;
    }

    [RelayCommand]
    public async Task ShowAssumptionsAsync()
    {
        // Blank or missing URLs do nothing, so both link commands are harmless before any
        // valuation has loaded.
        if (!string.IsNullOrWhiteSpace(ValuationsAssumptionsUrl))
            await NavigationService.OpenInternalBrowser(ValuationsAssumptionsUrl);
    }

    [RelayCommand]
    public async Task ShowTermsAsync()
    {
        if (!string.IsNullOrWhiteSpace(CampaignTermsConditionsUrl))
            await NavigationService.OpenInternalBrowser(CampaignTermsConditionsUrl);
    }
    #endregion

    #region Helper Methods
    public void RefreshDashboard() =>
     _messenger.Send(new UpdateDashboardMessage(true));

    #endregion
}
