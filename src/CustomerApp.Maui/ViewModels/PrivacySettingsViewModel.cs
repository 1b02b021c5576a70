/*
 * Backs a privacy settings screen. Each time the view appears, it reads stored analytics consent
 * and login state from preferences, rebuilds the menu and logs a screen view. Taps on menu items
 * are routed to popups or pages through the navigation service. The analytics checkbox callback
 * flips consent, writes it back under the same preference key and asks the analytics service to
 * refresh its settings. Items stays empty until the view first appears.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Extensions;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class PrivacySettingsViewModel : ViewModelBase
{
    private readonly IAnalyticsService _analyticsService;

    /// <summary>
    /// Mirrors the "AnalyticsStatus" preference; it is re-read on every appearance, so the checkbox
    /// starts from the stored value.
    /// </summary>
    [ObservableProperty]
    private bool _analyticsConsent;
    [ObservableProperty]
	private List<StandardMenuItemGroup> _items;
    [RelayCommand]
    private async Task ItemSelected(StandardMenuItem menuItem)
    {
        if (menuItem is not null)
        {
            // Ids are compared as ints. Spacer items carry -1 and fall through, as does any id not
            // listed here, so tapping them does nothing.
            switch (menuItem.Id)
            {
                case (int)PrivacyMenuOption.ViewTermsOfUse:
                    await NavigationService.NavigateToPopupAsync<TermsOfUseViewModel>();
                    break;

                case (int)PrivacyMenuOption.ViewPrivacyStatement:
                    await NavigationService.NavigateToPopupAsync<PrivacyViewModel>();
                    break;

                // Unlike the two documents above, which open as popups, account deletion pushes a
                // full page.
                case (int)PrivacyMenuOption.RequestAccountDeletion:
                    await NavigationService.NavigateToAsync<DeleteAccountViewModel>();
                    break;
            }
        }
    }
    [RelayCommand]
	public async Task GoBack()
	{
        await NavigationService.PopAsync();
	}

	public PrivacySettingsViewModel(INavigationService navigationService,
		IPreferences preferences,
        IAnalyticsService analyticsService
		) : base(navigationService, preferences)
	{
        _analyticsService = analyticsService;
        // Starts as an empty list so bindings never see null before SetMenuOptions assigns the
        // real menu.
        _items = new();
		Title = "Privacy";
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
		// The menu is rebuilt on every appearance, picking up login or consent changes made
		// elsewhere.
		SetMenuOptions();
		_analyticsService.LogScreenView("Privacy Settings");
    }

	private void SetMenuOptions()
	{
		AnalyticsConsent = BasePreferences.Get("AnalyticsStatus", false);

		// Signed-in users get an extra spacer and the account deletion link. Signed-out users get
		// the same group without them.
		if (BasePreferences.Get("IsLoggedInKey", false))
		{
			Items = new List<StandardMenuItemGroup>()
			{
				new StandardMenuItemGroup(-1, PrivacyMenuGroupOption.NoOption.GetDescription(), string.Empty,
					new CheckboxMenuItem(
						(int)PrivacyMenuOption.ShareAnalytics,
						PrivacyMenuOption.ShareAnalytics.GetDescription(),
						AnalyticsConsent,
						AnalyticsToggled),

					new StandardMenuItem(-1, string.Empty, MenuOptionType.Spacing),

					new StandardMenuItem(
						(int)PrivacyMenuOption.ViewTermsOfUse,
						PrivacyMenuOption.ViewTermsOfUse.GetDescription(),
						MenuOptionType.NavigationChevron),

					new StandardMenuItem(
						(int)PrivacyMenuOption.ViewPrivacyStatement,
						PrivacyMenuOption.ViewPrivacyStatement.GetDescription(),
						MenuOptionType.NavigationChevron),

					new StandardMenuItem(-1, string.Empty, MenuOptionType.Spacing),

					new StandardMenuItem(
						(int)PrivacyMenuOption.RequestAccountDeletion,
						PrivacyMenuOption.RequestAccountDeletion.GetDescription(),
						MenuOptionType.Link)
				)
			};

            return;
		}

		Items = new List<StandardMenuItemGroup>()
		{
			new StandardMenuItemGroup(-1, PrivacyMenuGroupOption.NoOption.GetDescription(), string.Empty,
				new CheckboxMenuItem(
					(int)PrivacyMenuOption.ShareAnalytics,
					PrivacyMenuOption.ShareAnalytics.GetDescription(),
					AnalyticsConsent,
					AnalyticsToggled),

				new StandardMenuItem(-1, string.Empty, MenuOptionType.Spacing),

				new StandardMenuItem(
					(int)PrivacyMenuOption.ViewTermsOfUse,
					PrivacyMenuOption.ViewTermsOfUse.GetDescription(),
					MenuOptionType.NavigationChevron),

				new StandardMenuItem(
					(int)PrivacyMenuOption.ViewPrivacyStatement,
					PrivacyMenuOption.ViewPrivacyStatement.GetDescription(),
					MenuOptionType.NavigationChevron)
			)
		};
	}

    private Task AnalyticsToggled(CheckboxMenuItem menuItem)
    {
        if (menuItem is not null)
        {
            // Inverts the view model's value rather than reading the checkbox, then copies it onto
            // the checkbox so both agree. For example, false becomes true, the box is checked and
            // true is stored.
            AnalyticsConsent = !AnalyticsConsent;
            menuItem!.IsChecked = AnalyticsConsent;
            BasePreferences.Set("AnalyticsStatus", AnalyticsConsent);
            // Called only after the new value has been written to preferences.
            _analyticsService.RefreshAnalyticsSettings();
        }

        return Task.CompletedTask;
    }
}
