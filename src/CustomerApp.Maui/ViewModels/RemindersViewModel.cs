/*
 * Shows and edits the road tax and insurance renewal reminder dates for one vehicle. Prepare must
 * run first: it loads the cached purchase, and each later update compares against that purchase
 * and writes back to it. Each date goes through the same path. The edit popup or date picker sets
 * the bound date property. The update method then checks it against the stored value and today,
 * and sends it through the gateway. On success it refreshes the displayed text, the status, a
 * snackbar and the dashboard. SetReminderStatus turns a date into the ReminderType that the view
 * binds to.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Constants;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.ReviewService;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using NetworkAccess = Microsoft.Maui.Networking.NetworkAccess;

namespace CustomerApp.ViewModels;

public partial class RemindersViewModel : ViewModelBase, IViewModel<Guid>
{
	private readonly IGatewayService _gatewayService;
	private readonly IMessenger _messenger;
	private readonly IReviewService _reviewService;
	private readonly IAnalyticsService _analyticsService;
	private readonly IConnectivity _connectivityService;
	/// <summary>
	/// Vehicle id passed to the gateway update calls. It is set in Prepare.
	/// </summary>
	private Guid _vehicleId;
	/// <summary>
	/// Cached purchase that holds the stored dates. It stays null when Prepare finds no cached
	/// purchase, and then both update methods return without doing anything. A successful update
	/// writes the new date back here.
	/// </summary>
	private Purchase? _vehicle;
	[ObservableProperty] private VehicleDetails? _vehicleDetails;
	[ObservableProperty] private DateTime? _roadTaxDueDate;
	[ObservableProperty] private DateTime? _insuranceDueDate;
	[ObservableProperty] private string? _insuranceDueDateDisplayed;
	[ObservableProperty] private string? _roadTaxDueDateDisplayed;
	[ObservableProperty] private ReminderType _roadTaxReminderStatus = ReminderType.NotSet;
	[ObservableProperty] private ReminderType _insuranceReminderStatus = ReminderType.NotSet;

	public RemindersViewModel(INavigationService navigationService,
		IPreferences preferences,
		IGatewayService gatewayService,
		IMessenger messenger,
		IReviewService reviewService,
		IAnalyticsService analyticsService,
		IConnectivity connectivityService) : base(navigationService, preferences)
	{
		_gatewayService = gatewayService;
		_messenger = messenger;
		Title = "Reminders";
		_reviewService = reviewService;
		_analyticsService = analyticsService;
		_connectivityService = connectivityService;
	}

	/// <summary>
	/// Builds VehicleDetails even when the cache returns null. Only the reminder setup is skipped
	/// in that case.
	/// </summary>
	public void Prepare(Guid vehicleId)
	{
		_vehicleId = vehicleId;
		var vehicle = _gatewayService.GetCachedVehiclePurchase(_vehicleId);
		VehicleDetails = new VehicleDetails(vehicle);
		SetReminderDates(vehicle);
	}

	private void SetReminderDates(Purchase? vehicle)
	{
		if (vehicle is null)
		{
			return;
		}

		_vehicle = vehicle;

		var insuranceDueDate = _vehicle.Insurance.InsuranceRenewal;
		var roadTaxDueDate = _vehicle.Insurance.TaxDue;

		// The displayed strings are only filled when a date exists. The status is computed either
		// way, so a missing date gives NotSet.
		if (roadTaxDueDate.HasValue)
		{
			RoadTaxDueDate = roadTaxDueDate;
			RoadTaxDueDateDisplayed = DateTimeHelper.DateOutput(roadTaxDueDate.Value);
		}

		SetReminderStatus(roadTaxDueDate, ReminderOption.RoadTax);

		if (insuranceDueDate.HasValue)
		{
			InsuranceDueDate = insuranceDueDate;
			InsuranceDueDateDisplayed = DateTimeHelper.DateOutput(insuranceDueDate.Value);
		}

		SetReminderStatus(insuranceDueDate, ReminderOption.Insurance);
	}

	[RelayCommand]
	private async Task EditRoadTaxDueDate()
	{
		if (!IsConnected)
		{
			await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
			return;
		}

		// The popup result chooses the action. Delete clears the date and saves it straight away.
		// Edit opens the date picker. Any other result does nothing.
		var result = await NavigationService.NavigateToPopupAsync<EditReminderDateViewModel, ReminderEditType>();

		switch (result)
		{
			case ReminderEditType.Delete:
				// With the date set to null, the update sees a change whenever a stored date
				// exists. The past-date check also does not catch it, because a lifted comparison
				// with null is false. So null is sent to the gateway as a deletion.
				RoadTaxDueDate = null;
				await UpdateRoadTaxReminderAsync();
				break;
			case ReminderEditType.Edit:
				AddRoadTaxDueDate();
				break;
		}
	}

	[RelayCommand]
	private async Task EditInsuranceDueDate()
	{
		if (!IsConnected)
		{
			await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
			return;
		}

		var result = await NavigationService.NavigateToPopupAsync<EditReminderDateViewModel, ReminderEditType>();

		switch (result)
		{
			case ReminderEditType.Delete:
				InsuranceDueDate = null;
				await UpdateInsuranceReminderAsync();
				break;
			case ReminderEditType.Edit:
				AddInsuranceDueDate();
				break;
		}
	}

	[RelayCommand]
	private void AddRoadTaxDueDate()
	{
		// The picker only offers dates from tomorrow onward. It starts at the current date, if
		// there is one.
		var config = new DatePromptConfig
		{
			MinimumDate = DateTime.Today.AddDays(1),
			CancelText = "Cancel",
			OkText = "OK",
			SelectedDate = RoadTaxDueDate,
			IsCancellable = true,
			OnAction = async result =>
			{
				// Cancelling leaves the property and the stored date unchanged.
				if (!result.Ok)
				{
					return;
				}

				RoadTaxDueDate = result.SelectedDate;
				await UpdateRoadTaxReminderAsync();
			}
		};

		UserDialogs.Instance.DatePrompt(config);
	}

	[RelayCommand]
	private void AddInsuranceDueDate()
	{
		var config = new DatePromptConfig
		{
			MinimumDate = DateTime.Today.AddDays(1),
			CancelText = "Cancel",
			OkText = "OK",
			SelectedDate = InsuranceDueDate,
			IsCancellable = true,
			OnAction = async result =>
			{
				if (!result.Ok)
				{
					return;
				}

				InsuranceDueDate = result.SelectedDate;
				await UpdateInsuranceReminderAsync();
			}
		};

		UserDialogs.Instance.DatePrompt(config);
	}

	[RelayCommand]
	private async Task UpdateRoadTaxReminderAsync()
	{
		try
		{
			// Does nothing until Prepare has cached a purchase.
			if (_vehicle == null)
			{
				return;
			}

			var storedRoadTaxDueDate = _vehicle.Insurance.TaxDue;

			// An unchanged date makes no gateway call. For example, picking the date that is
			// already stored shows no snackbar.
			if (storedRoadTaxDueDate == RoadTaxDueDate)
			{
				return;
			}

			// Today or earlier opens the past-date popup instead of saving. From there the user
			// can reopen the picker.
			if (RoadTaxDueDate <= DateTime.Today)
			{
				await PromptDateInPast(ReminderOption.RoadTax);
				return;
			}

			if (_connectivityService.NetworkAccess != NetworkAccess.Internet)
			{
				await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
				return;
			}

			// Exceptions from this call or the steps before it are reported to analytics, tagged
			// with the vehicle id or an empty string.
			var result = await _gatewayService.UpdateTaxReminderDate(_vehicleId, RoadTaxDueDate);

			if (result.Success)
			{
				// The date is written back to the cache before the snackbar, so the next
				// comparison uses the saved value. The snackbar text is chosen from
				// storedRoadTaxDueDate, captured before the write.
				_vehicle.Insurance.TaxDue = RoadTaxDueDate;
				RoadTaxDueDateDisplayed = RoadTaxDueDate is null ? null : DateTimeHelper.DateOutput(RoadTaxDueDate.Value);
				SetReminderStatus(RoadTaxDueDate, ReminderOption.RoadTax);
				await ShowSnackbarRoadTax(storedRoadTaxDueDate);
				_reviewService.IncrementInteraction();
				RefreshDashboard();
			}
			else
			{
				// On failure the status is recomputed from the stored date, not from the edited
				// property.
				SetReminderStatus(_vehicle.Insurance.TaxDue, ReminderOption.RoadTax);
				await PromptReminderFailed();
			}
		}
		catch (Exception e)
		{
			var additionalData = new Dictionary<string, string>
			{
				{ "vehicleId", _vehicle?.VehicleId is null ? string.Empty : _vehicle.VehicleId.ToString() }
			};
			_analyticsService.TrackException(e, additionalData);
		}
	}

	[RelayCommand]
	private async Task UpdateInsuranceReminderAsync()
	{
		if (_vehicle == null)
		{
			return;
		}

		var storedInsuranceDueDate = _vehicle.Insurance.InsuranceRenewal;

		if (storedInsuranceDueDate == InsuranceDueDate)
		{
			return;
		}

		if (InsuranceDueDate <= DateTime.Today)
		{
			await PromptDateInPast(ReminderOption.Insurance);
			return;
		}

		if (!IsConnected)
		{
			await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
			return;
		}

		// Works the same way as the road tax path, except that connectivity is checked through
		// IsConnected and no exception handler wraps the call.
		var result = await _gatewayService.UpdateInsuranceReminderDate(_vehicleId, InsuranceDueDate);

		if (result.Success)
		{
			_vehicle.Insurance.InsuranceRenewal = InsuranceDueDate;
			InsuranceDueDateDisplayed = InsuranceDueDate is null ? null : DateTimeHelper.DateOutput(InsuranceDueDate.Value);
			SetReminderStatus(InsuranceDueDate, ReminderOption.Insurance);
			await ShowSnackbarInsurance(storedInsuranceDueDate);
			_reviewService.IncrementInteraction();
			RefreshDashboard();
		}
		else
		{
			SetReminderStatus(_vehicle?.Insurance.InsuranceRenewal, ReminderOption.Insurance);
			await PromptReminderFailed();
		}
	}

	private async Task ShowSnackbarRoadTax(DateTime? storedRoadTaxDueDate)
	{
		var snackbarText = "Road tax reminder added";

		// If no date was stored before, the text reads "added". If a date was stored, it reads
		// "updated" when a new date exists and "deleted" when it was cleared.
		if (storedRoadTaxDueDate.HasValue)
		{
			snackbarText = RoadTaxDueDate.HasValue ? "Road tax reminder updated" : "Road tax reminder deleted";
		}

		await NavigationService.ShowSnackbar(snackbarText);
	}

	private async Task ShowSnackbarInsurance(DateTime? storedInsuranceDueDate)
	{
		var snackbarText = "Insurance reminder added";

		if (storedInsuranceDueDate.HasValue)
		{
			snackbarText = InsuranceDueDate.HasValue ? "Insurance reminder updated" : "Insurance reminder deleted";
		}

		await NavigationService.ShowSnackbar(snackbarText);
	}

	public void RefreshDashboard()
	{
		// Sends the message so listeners can reload dashboard data after a successful change.
		_messenger.Send(new UpdateDashboardMessage(true));
	}

	public void SetReminderStatus(DateTime? value, ReminderOption reminder)
	{
		// The status depends on days from midnight today. A date 40 days ahead is Default and one
		// 14 days ahead is DueSoon. Today at midnight gives 0, which is Overdue. Because TotalDays
		// keeps fractions, today at 09:00 gives 0.375, which is DueSoon.
		var status = value is null ? ReminderType.NotSet : (value.Value - DateTime.Today).TotalDays switch
		{
			> 30 => ReminderType.Default,
			> 0 => ReminderType.DueSoon,
			_ => ReminderType.Overdue
		};

		// Any option other than RoadTax updates the insurance status.
		if (reminder == ReminderOption.RoadTax)
		{
			RoadTaxReminderStatus = status;
		}
		else
		{
			InsuranceReminderStatus = status;
		}
	}

	public async Task PromptReminderFailed()
	{
		await NavigationService.ShowErrorPopup("Unable to set date", "Unable to set reminder at this time, please try again later.");
	}

	public async Task PromptDateInPast(ReminderOption option)
	{
		var result = await NavigationService.NavigateToPopupAsync<DateInPastViewModel, ReminderEditType>();

		// Only an Edit result reopens the matching date picker. Any other result leaves the date
		// as it is.
		if (result != ReminderEditType.Edit)
		{
			return;
		}

		if (option == ReminderOption.RoadTax)
		{
			AddRoadTaxDueDate();
		}
		else if (option == ReminderOption.Insurance)
		{
			AddInsuranceDueDate();
		}
	}
}
