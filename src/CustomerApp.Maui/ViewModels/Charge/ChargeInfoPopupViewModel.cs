/*
 * Backs a popup showing charging prices and a monthly fee. The constructor fills three bindable
 * values with fixed numbers. Signup only waits one second, and Close asks the navigation service
 * to dismiss the popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge
{
	public sealed partial class ChargeInfoPopupViewModel : ViewModelBase
	{
		[ObservableProperty] private decimal? _acPlusPerMonth;
		[ObservableProperty] private int? _paygChargeRate;
		[ObservableProperty] private int? _acPlusChargeRate;

		public ChargeInfoPopupViewModel(
			INavigationService navigationService,
			IConnectivity connectivity,
			IPreferences preferences) : base(navigationService, preferences)
		{
			// The int 7 converts implicitly to the nullable decimal property.
			var acPlusPerMonth = 7;
			AcPlusPerMonth = acPlusPerMonth;
			PaygChargeRate = 50;
			AcPlusChargeRate = 30;
		}

		[RelayCommand]
		private async Task Signup()
		{
			await Task.Delay(1000);
		}

		[RelayCommand]
		private async Task Close()
		{
			await NavigationService.ClosePopupAsync();
		}
	}
}
