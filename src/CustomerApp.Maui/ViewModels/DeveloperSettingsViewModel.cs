/*
 * Backs a developer settings screen. Each time the view appears, it reads five boolean flags from
 * preferences and rebuilds one menu group: ten items when the stored logged-in flag is true, three
 * otherwise. Each checkbox item carries one of the toggle methods as its callback. A toggle flips
 * its observable flag, copies it onto the tapped checkbox and writes it back under the same
 * preference key it was read from. Chevron items go through the ItemSelected command, which
 * switches on the item's id to reset terms, show a remote config value, or open a page or popup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Enums;
using CustomerApp.Extensions;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.NavigationService;
using CustomerApp.ViewModels.Charge;
using CustomerApp.ViewModels.Products;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class DeveloperSettingsViewModel : ViewModelBase
{
    readonly IAnalyticsService _analyticsService;
    /// <summary>
    /// Source of the remote value shown by the config test option.
    /// </summary>
    readonly IConfigService _configService;
    /// <summary>
    /// Used only to tell listeners that the dashboard should update after the overdue MOT toggle
    /// runs.
    /// </summary>
    readonly IMessenger _messenger;


    /// <summary>
    /// Each [ObservableProperty] field generates a public property (ShowSalesAgreement and so on)
    /// that raises change notifications; SetMenuOptions loads these five flags and the matching
    /// toggle methods flip them.
    /// </summary>
    [ObservableProperty]
    private bool _showSalesAgreement;

    [ObservableProperty]
    private bool _showDummyValuation;

    [ObservableProperty]
    private bool _showValuationPromo;

    [ObservableProperty]
    private bool _showOverdueMOT;
    
    [ObservableProperty]
    private bool _showSuddenStop;
    
    /// <summary>
    /// SetMenuOptions assigns a new list on every call rather than editing this one, so the bound
    /// view gets a single property change per rebuild.
    /// </summary>
    [ObservableProperty]
    private List<StandardMenuItemGroup> _items = new();

    /// <summary>
    /// Set once in the constructor to text such as "Version: 1.2.0", built from the installed app's
    /// current version.
    /// </summary>
    public string AppVersion { get; set; }

    public DeveloperSettingsViewModel(INavigationService navigationService,
        IPreferences preferences,
        IAnalyticsService analyticsService,
        IConfigService configService,
        IMessenger messenger) : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
        _configService = configService;
        _messenger = messenger;
        
        Title = "Developer Settings";
        AppVersion = $"Version: {VersionTracking.CurrentVersion}";
    }

    public override void ViewAppeared()
    {
        // The base runs first, then flags and menu are reloaded, so every visit reflects what is
        // stored at that moment.
        base.ViewAppeared();
        SetMenuOptions();
    }

    void SetMenuOptions()
    {
        // The sales agreement flag is stored under ShowDummySalesAgreement, not
        // ShowSalesAgreement, and ToggleSalesAgreement writes that same key, so both must change
        // together. Every flag reads as false when its key has never been set.
        ShowSalesAgreement = BasePreferences.Get("ShowDummySalesAgreement", false);
        ShowDummyValuation = BasePreferences.Get("ShowDummyValuation", false);
        ShowValuationPromo = BasePreferences.Get("ShowValuationPromo", false);
        ShowOverdueMOT     = BasePreferences.Get("ShowOverdueMOT", false);
        ShowSuddenStop     = BasePreferences.Get("ShowSuddenStop", false);
        
        // A true IsLoggedInKey gives the logged-in group of ten items (five checkboxes, five
        // chevron rows); false or missing gives the logged-out group of three chevron rows and no
        // checkboxes. Each checkbox starts from the flag just loaded. Item ids are
        // DeveloperMenuOption values cast to int, which ItemSelected matches on.
        Items = BasePreferences.Get("IsLoggedInKey", false) ?
            new List<StandardMenuItemGroup>
            {
                new StandardMenuItemGroup(-1,DeveloperMenuGroupOption.LoggedIn.GetDescription(), string.Empty,
                    items: new StandardMenuItem[]
                    {
                        new CheckboxMenuItem((int)DeveloperMenuOption.ToggleSalesAgreement,
                            DeveloperMenuOption.ToggleSalesAgreement.GetDescription(), ShowSalesAgreement,
                            ToggleSalesAgreement),
                        new StandardMenuItem((int)DeveloperMenuOption.ResetTermsConditions,
                            DeveloperMenuOption.ResetTermsConditions.GetDescription(), MenuOptionType.NavigationChevron,
                            isEnabled: false, isVisible: true),
                        new StandardMenuItem((int)DeveloperMenuOption.Open60DayWarranty,
                            DeveloperMenuOption.Open60DayWarranty.GetDescription(), MenuOptionType.NavigationChevron,
                            isEnabled: false, isVisible: true),
                        new StandardMenuItem((int)DeveloperMenuOption.LaunchRemoteConfigTest,
                            DeveloperMenuOption.LaunchRemoteConfigTest.GetDescription(), MenuOptionType.NavigationChevron,
                            isEnabled: false, isVisible: true),
                        new CheckboxMenuItem((int)DeveloperMenuOption.ToggleDummyValuation,
                            DeveloperMenuOption.ToggleDummyValuation.GetDescription(), ShowDummyValuation,
                            ToggleDummyValuation),
                            
                        new CheckboxMenuItem((int)DeveloperMenuOption.ToggleValuationPromo,
                            DeveloperMenuOption.ToggleValuationPromo.GetDescription(), ShowValuationPromo,
                            ToggleValuationPromo),
                            
                        new CheckboxMenuItem((int)DeveloperMenuOption.ToggleOverdueMOT,
                            DeveloperMenuOption.ToggleOverdueMOT.GetDescription(), ShowOverdueMOT,
                            ToggleOverdueMOT),
                            
                        new StandardMenuItem((int)DeveloperMenuOption.LaunchChargeInfo,
                            DeveloperMenuOption.LaunchChargeInfo.GetDescription(), MenuOptionType.NavigationChevron,
                            isEnabled: false, isVisible: true),
                            
                        new StandardMenuItem((int)DeveloperMenuOption.BookCharge,
                            DeveloperMenuOption.BookCharge.GetDescription(), MenuOptionType.NavigationChevron,
                            isEnabled: false, isVisible: true),
                            
                        new CheckboxMenuItem((int)DeveloperMenuOption.ToggleSuddenStopVisible,
                            DeveloperMenuOption.ToggleSuddenStopVisible.GetDescription(), ShowSuddenStop,
                            ToggleSuddenStop)
                    })
            } : 
            new List<StandardMenuItemGroup>
            {
                new StandardMenuItemGroup(-1,DeveloperMenuGroupOption.LoggedOut.GetDescription(), string.Empty,
                    items: new StandardMenuItem[]
                    {
                        new StandardMenuItem((int)DeveloperMenuOption.ResetTermsConditions,
                            DeveloperMenuOption.ResetTermsConditions.GetDescription(), MenuOptionType.NavigationChevron,
                            isEnabled: false, isVisible: true),
                        new StandardMenuItem((int)DeveloperMenuOption.LaunchRemoteConfigTest,
                            DeveloperMenuOption.LaunchRemoteConfigTest.GetDescription(), MenuOptionType.NavigationChevron,
                            isEnabled: false, isVisible: true),
                        new StandardMenuItem((int)DeveloperMenuOption.LaunchChargeInfo,
                            DeveloperMenuOption.LaunchChargeInfo.GetDescription(), MenuOptionType.NavigationChevron,
                            isEnabled: false, isVisible: true)
                    })
            };
    }
    
    /// <summary>
    /// Flips the flag first, then copies it onto the checkbox and saves it, so property, checkbox
    /// and preference agree: a stored false becomes true in all three. A null item changes nothing.
    /// The other toggles repeat these steps with their own flag and key.
    /// </summary>
    Task ToggleDummyValuation(CheckboxMenuItem? menuItem)
    {
        if (menuItem is not null)
        {
            // Toggle dummy valuation
            ShowDummyValuation = !ShowDummyValuation;
            menuItem.IsChecked = ShowDummyValuation;
            BasePreferences.Set("ShowDummyValuation", ShowDummyValuation);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Same flip, mirror and save steps for the valuation promo flag under the ShowValuationPromo
    /// key.
    /// </summary>
    Task ToggleValuationPromo(CheckboxMenuItem? menuItem)
    {
        if (menuItem is not null)
        {
            // Toggle promo valuation
            ShowValuationPromo = !ShowValuationPromo;
            menuItem.IsChecked = ShowValuationPromo;
            BasePreferences.Set("ShowValuationPromo", ShowValuationPromo);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Saves under ShowDummySalesAgreement, the key SetMenuOptions reads this flag from.
    /// </summary>
    Task ToggleSalesAgreement(CheckboxMenuItem? menuItem)
    {
        if (menuItem is not null)
        {
            // Toggle sales agreement
            ShowSalesAgreement = !ShowSalesAgreement;
            menuItem.IsChecked = ShowSalesAgreement;
            BasePreferences.Set("ShowDummySalesAgreement", ShowSalesAgreement);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike the other toggles, this one also sends an UpdateDashboardMessage carrying true.
    /// </summary>
    Task ToggleOverdueMOT(CheckboxMenuItem? menuItem)
    {
        if (menuItem is not null)
        {
            // Toggle overdue MOT
            ShowOverdueMOT = !ShowOverdueMOT;
            menuItem.IsChecked = ShowOverdueMOT;
            BasePreferences.Set("ShowOverdueMOT", ShowOverdueMOT);
        }

        // Sent even when menuItem is null and no flag changed.
        _messenger.Send(new UpdateDashboardMessage(true));

        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Same steps for the sudden stop flag under the ShowSuddenStop key.
    /// </summary>
    Task ToggleSuddenStop(CheckboxMenuItem? menuItem)
    {
        if (menuItem is not null)
        {
            // Toggle sudden stop
            ShowSuddenStop = !ShowSuddenStop;
            menuItem.IsChecked = ShowSuddenStop;
            BasePreferences.Set("ShowSuddenStop", ShowSuddenStop);
        }
        
        return Task.CompletedTask;
    }

    /// <summary>
    /// Exposed by the generator as ItemSelectedCommand. A null option is ignored. Checkbox ids
    /// match no case here, so selecting a checkbox does nothing in this method; its changes go
    /// through the toggle callbacks instead.
    /// </summary>
    [RelayCommand]
    async Task ItemSelected(StandardMenuItem option)
    {
        if (option is not null)
        {
            switch (option.Id)
            {
                // Clears AcceptedTerms so the terms come back, then awaits a confirmation popup
                // before returning.
                case (int)DeveloperMenuOption.ResetTermsConditions:
                    // reset terms
                    BasePreferences.Set("AcceptedTerms", false);
                    await NavigationService.ShowSuccessPopup("Success", 
                        "Terms & Conditions have been reset, and will appear on next app launch");
                    break;
                
                case (int)DeveloperMenuOption.Open60DayWarranty:
                    // open 60 day warranty
                    await NavigationService.NavigateToAsync<AftercareWarrantyViewModel>();
                    break;
                
                case (int)DeveloperMenuOption.LaunchRemoteConfigTest:
                    // config test
                    var testValue = await _configService.GetStringAsync("config_test_value");
                    // Shows the string returned for config_test_value as-is inside the popup text.
                    await NavigationService.ShowSuccessPopup("Test Value", $"Config Test Value: {testValue}");
                    break;
                
                // Charge info appears in both menus, while book charge is only in the logged-in
                // menu; both open as popups rather than pushed pages.
                case (int)DeveloperMenuOption.LaunchChargeInfo:
                    // charge info
                    await NavigationService.NavigateToPopupAsync<ChargeInfoPopupViewModel>();
                    break;
                
                case (int)DeveloperMenuOption.BookCharge:
                    // book charge
                    await NavigationService.NavigateToPopupAsync<BookChargeViewModel>();
                    break;
            }
        }
    }

    /// <summary>
    /// Exposed as GoBackCommand; pops this page off the navigation stack.
    /// </summary>
    [RelayCommand]
    public async Task GoBack()
    {
        await NavigationService.PopAsync();
    }
}
