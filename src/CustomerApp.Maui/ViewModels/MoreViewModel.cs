/*
 * Builds the "more" menu as groups of items and picks one of two lists from the stored login
 * preference. The logged-in list ends in an account group and the logged-out list ends in a
 * settings group. Each tapped item is routed by its numeric Id to analytics, an in-app browser, a
 * page, a popup or sign-out. ViewAppeared refreshes the list and offers a notification popup to
 * logged-in users who lack notification permission. Sign-out re-runs the list choice so the menu
 * follows the new login state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Extensions;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.NavigationService;
using System.Collections.Generic;
using CustomerApp.Services.NotificationService;
using CustomerApp.ViewModels.Products;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class MoreViewModel : ViewModelBase
{
	private readonly INotificationService _notificationService;
	private readonly IAuthenticationService _authenticationService;
	private readonly IAnalyticsService _analyticsService;
	/// <summary>
	/// Item Ids, not titles, drive ItemSelected. Id 9 (privacy settings) sits in both lists, so it
	/// routes the same way either way.
	/// </summary>
	[ObservableProperty] List<StandardMenuItemGroup> _items;
	[ObservableProperty] bool _notificationsPermissionGranted;
	/// <summary>
	/// Set true the first time the enable-notifications popup is shown and never reset in this
	/// class. This limits that popup to one showing per instance.
	/// </summary>
	[ObservableProperty] bool _openedSettings;

	public MoreViewModel(IPreferences preferences,INotificationService notificationService, INavigationService navigationService,  IAuthenticationService authenticationService, IAnalyticsService analyticsService) : base(navigationService, preferences)
	{
		_notificationService = notificationService;
		_authenticationService = authenticationService;
		// Assigned to the field rather than the property, so no change notification is raised
		// here. Starting empty keeps Items non-null for the FirstOrDefault call in
		// OrganiseItemsForLoggedInStatus.
		_items = new List<StandardMenuItemGroup>(); 
		Title = "Discover more";
		_analyticsService = analyticsService;
	}

	/// <summary>
	/// Only this list has a group with Id 4, the account group. OrganiseItemsForLoggedInStatus
	/// looks for it to tell that the logged-in menu is already showing.
	/// </summary>
	private List<StandardMenuItemGroup> LoggedInItems()
	{
		List<StandardMenuItemGroup> moreMenuItemGroups = new();
		
		moreMenuItemGroups.Add(new StandardMenuItemGroup(1, MoreMenuGroupOption.GetMoreFromSelneVo.GetDescription(),"heart_icon_blue.png", 
			new []
			{
				new StandardMenuItem(1, MoreMenuOption.VisitAutoparts.GetDescription(),MenuOptionType.NavigationChevron),
				new StandardMenuItem(2, MoreMenuOption.RentAVehicle.GetDescription(),MenuOptionType.NavigationChevron),
				new StandardMenuItem(11, MoreMenuOption.VehicleHomeInsurance.GetDescription(),MenuOptionType.NavigationChevron),
			}));
		
		moreMenuItemGroups.Add(new StandardMenuItemGroup(2, MoreMenuGroupOption.HelpAndInformation.GetDescription(),"circle_info_icon_filled_blue.png", 
			new []
			{
				new StandardMenuItem(3, MoreMenuOption.AppSupport.GetDescription(),MenuOptionType.NavigationChevron),
                new StandardMenuItem(4, MoreMenuOption.VehicleAssistance.GetDescription(),MenuOptionType.NavigationChevron),
				}));
		
		moreMenuItemGroups.Add(new StandardMenuItemGroup(3, MoreMenuGroupOption.GetInTouch.GetDescription(),"chat_icon_blue.png", 
			new []
			{
				new StandardMenuItem(5, MoreMenuOption.BranchLocator.GetDescription(),MenuOptionType.NavigationChevron),
				new StandardMenuItem(6, MoreMenuOption.CustomerServices.GetDescription(),MenuOptionType.NavigationChevron),

		}));
     
		moreMenuItemGroups.Add(new StandardMenuItemGroup(4,MoreMenuGroupOption.YourAccount.GetDescription(),"user_icon_blue.png",
			YourAccountCollection()));
		
		return moreMenuItemGroups;
	}

	/// <summary>
	/// The first three groups match the logged-in list. The account group is replaced by a settings
	/// group with Id 5 that holds only privacy settings, so sign-out and change-password are not
	/// offered.
	/// </summary>
	private List<StandardMenuItemGroup> LoggedOutItems()
	{
		List<StandardMenuItemGroup> moreMenuItemGroups = new();
		
		moreMenuItemGroups.Add(new StandardMenuItemGroup(1, MoreMenuGroupOption.GetMoreFromSelneVo.GetDescription(),"heart_icon_blue.png", 
			new []
			{
				new StandardMenuItem(1, MoreMenuOption.VisitAutoparts.GetDescription(),MenuOptionType.NavigationChevron),
				new StandardMenuItem(2, MoreMenuOption.RentAVehicle.GetDescription(),MenuOptionType.NavigationChevron),
				new StandardMenuItem(11, MoreMenuOption.VehicleHomeInsurance.GetDescription(),MenuOptionType.NavigationChevron)
			}));
		
		moreMenuItemGroups.Add(new StandardMenuItemGroup(2, MoreMenuGroupOption.HelpAndInformation.GetDescription(),"circle_info_icon_filled_blue.png", 
			new []
			{
				new StandardMenuItem(3, MoreMenuOption.AppSupport.GetDescription(),MenuOptionType.NavigationChevron),
				new StandardMenuItem(4, MoreMenuOption.VehicleAssistance.GetDescription(),MenuOptionType.NavigationChevron),
			}));
		moreMenuItemGroups.Add(new StandardMenuItemGroup(3, MoreMenuGroupOption.GetInTouch.GetDescription(),"chat_icon_blue.png", 
			new []
			{
				new StandardMenuItem(5, MoreMenuOption.BranchLocator.GetDescription(),MenuOptionType.NavigationChevron),
				new StandardMenuItem(6, MoreMenuOption.CustomerServices.GetDescription(),MenuOptionType.NavigationChevron)
			}));

		moreMenuItemGroups.Add(new StandardMenuItemGroup(5, MoreMenuGroupOption.Settings.GetDescription(),"cog_icon_blue.png",
			new []
			{
				new StandardMenuItem(9, MoreMenuOption.PrivacySettings.GetDescription(), MenuOptionType.NavigationChevron),
			}));
		
		return moreMenuItemGroups;
	}
	
	private void OrganiseItemsForLoggedInStatus()
	{
		var currentGroup = Items.FirstOrDefault(m => m.Id == 4);

		// If the user is logged in and group 4 already has the account title, the current list is
		// kept. This avoids building a new list and raising a property change on every appearance.
		if (BasePreferences.Get("IsLoggedInKey", false))
		{
			if(currentGroup != null && currentGroup.Title.Equals(MoreMenuGroupOption.YourAccount.GetDescription())) return;
			
			Items = LoggedInItems();
		}
		else
		{
			if(currentGroup != null && currentGroup.Title.Equals(MoreMenuGroupOption.Settings.GetDescription())) return;

            Items = LoggedOutItems();
		}
	}

	/// <summary>
	/// Returns a new array on each call. The spacing item uses Id -1, which has no case in
	/// ItemSelected, so tapping it does nothing.
	/// </summary>
	private static StandardMenuItem[] YourAccountCollection() => new []
	{
		new StandardMenuItem(7,MoreMenuOption.ChangePassword.GetDescription(), MenuOptionType.NavigationChevron),
        new StandardMenuItem(8,MoreMenuOption.NotificationSettings.GetDescription(), MenuOptionType.NavigationChevron),
        new StandardMenuItem(9,MoreMenuOption.PrivacySettings.GetDescription(), MenuOptionType.NavigationChevron),
        new StandardMenuItem(-1, MoreMenuOption.NoOption.GetDescription(), MenuOptionType.Spacing),
		new StandardMenuItem(10,MoreMenuOption.SignOut.GetDescription(), MenuOptionType.NavigationChevron),
	};

	[RelayCommand]
	private async Task ItemSelected(StandardMenuItem menuItem)
	{
		// A null selection is ignored rather than treated as an error.
		if (menuItem is null)
			return;

		switch (menuItem.Id)
		{
			// Ids 1, 2 and 11 each log a named analytics event before opening the in-app browser.
			case 1:
				_analyticsService.LogAppEvent("VisitAutopartsButtonClick");

				await NavigationService.OpenInternalBrowser("https://www.selnevoautoparts.com/");
           break;
			
			case 2:
				_analyticsService.LogAppEvent("VisitRentVehicleClick");

                await NavigationService.OpenInternalBrowser("https://www.selnevorental.com/");
				break;
			
			case 11:
				_analyticsService.LogAppEvent("VisitHomeInsuranceClick");
                await NavigationService.OpenInternalBrowser("https://www.selnevo.com/insurance");

				break;
			
			case 3:
				await NavigationService.NavigateToAsync<SupportViewModel>();
				break;
			
			case 4:
				await NavigationService.NavigateToAsync<DranoroViewModel>();
				break;

			case 6:
				await NavigationService.NavigateToPopupAsync<CustomerServicesViewModel>();
				break;

			case 7:
				await NavigationService.NavigateToAsync<ChangePasswordViewModel>();
				break;
			
			case 8:

                // Tells the analytics event where the notification settings screen was opened
                // from.
                Dictionary<object, object> props = new Dictionary<object, object>
                {
                    {"Source", "SettingsTab" }
                };

                _analyticsService.LogAppEvent("NotificationSettingsLaunch", props);
                await NavigationService.NavigateToAsync<NotificationsSettingsViewModel>();

				break;
			
			case 9:
				await NavigationService.NavigateToAsync<PrivacySettingsViewModel>();
				break;
			
			case 10:
		        // The await yields the user's choice. Declining returns at once, leaving the user
		        // logged in and the menu unchanged.
		        var result = await NavigationService
		        .PromptConfirmationAlert("Sign out of SelneVo",
			        "Are you sure you want to sign out of the SelneVo app?",
			        "OK",
			        "Cancel");

				if (!result) return;
				
		        await _authenticationService.Logout();

		        // Re-reads the login preference after Logout, so the list switches to the
		        // logged-out groups once the preference reports logged out.
		        OrganiseItemsForLoggedInStatus();
		        
				break;
			
			case 5:
				await NavigationService.NavigateToAsync<BranchesViewModel>();
				break;
            case 12:
				await NavigationService.NavigateToAsync<DeveloperSettingsViewModel>();
                break;
        }
	}

	public override void ViewAppeared()
	{
		base.ViewAppeared();

        // Also used below to decide whether notification permission is checked, so it must be set
        // before that test.
        ShowNotificationIcon = BasePreferences.Get("IsLoggedInKey", false);

		// Runs on every appearance, so the menu catches up with logins or logouts made elsewhere.
		OrganiseItemsForLoggedInStatus();

        if (ShowNotificationIcon)
        {
            NotificationsPermissionGranted = _notificationService.AreNotificationPermissionsEnabled();

            if (!NotificationsPermissionGranted && !OpenedSettings)
            {
                OpenedSettings = true;
                // Not awaited. SafeFireAndForget starts the popup without blocking the synchronous
                // ViewAppeared and keeps a failure in the popup task from going unobserved.
                NavigationService.NavigateToPopupAsync<EnableNotificationsViewModel>()
                    .SafeFireAndForget();
            }
        }

        // Logged on every appearance, whether or not the user is logged in.
        _analyticsService.LogScreenView("Settings");
    }

	
}
