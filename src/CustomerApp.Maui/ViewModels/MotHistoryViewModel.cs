/*
 * Backs the MOT page for one vehicle. Prepare stores the vehicle id and the booking flag from the
 * page data and marks the page busy. InitialiseAsync then loads the vehicle purchase, and
 * SetupMotData fetches its bookings and MOT record. It sorts each test's comments into dangerous,
 * advisory, minor and major lists before publishing them for binding. Prepare must run before
 * InitialiseAsync, because the lookup uses the stored id. Commands start a service booking, open
 * the system settings or navigate to the booked branch.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.BookingService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.NotificationService;
using Microsoft.Maui.ApplicationModel;
using MonkeyCache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CustomerApp.ViewModels;

public partial class MotHistoryViewModel : ViewModelBase, IViewModel<MotPageData>
{
	private readonly IAnalyticsService _analyticsService;
	private readonly IGatewayService _gatewayService;
	private readonly IBookingService _bookingService;
	private readonly INotificationService _notificationService;

	/// <summary>
	/// Stays empty until Prepare sets it, and InitialiseAsync looks the vehicle up by this id.
	/// </summary>
	private Guid _vehicleId = Guid.Empty;

	/// <summary>
	/// Stays null when the gateway returns no purchase, and then BookMot does nothing.
	/// </summary>
	private Purchase? _vehicle;

	private bool _bookServiceEnabled;

	/// <summary>
	/// Refreshed only when MotTests is reassigned, because adding items to the list in place raises
	/// no change notification.
	/// </summary>
	public bool HasHistory => MotTests.Any();

	[ObservableProperty]
	VehicleDetails? _vehicleDetails;

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(IsMotOverDue))]
	private DateTime _motDueDate;

	[ObservableProperty]
	private bool _hasBooking = false;

	/// <summary>
	/// For example, 2 gives due soon with the label "months", 1 gives due soon with "month", and 0
	/// is not due soon.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(IsMotDueSoon))]
	[NotifyPropertyChangedFor(nameof(ShowCanRemind))]
	[NotifyPropertyChangedFor(nameof(MonthLabel))]
	private int _monthsRemaining;

	[ObservableProperty]
	private MotStatus? _motStatus;

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(HasHistory))]
	private List<MotTest> _motTests = new List<MotTest>();

	/// <summary>
	/// Indicates if MOT is overdue
	/// </summary>
	public bool IsMotOverDue => MotDueDate < DateTime.UtcNow;

	/// <summary>
	/// Indicates if expiry date is within the next two months
	/// </summary>
	public bool IsMotDueSoon => MonthsRemaining <= 2 && MonthsRemaining > 0;

	/// <summary>
	/// Indicates if notifications are disabled, so reminders can be offered
	/// </summary>
	public bool ShowCanRemind => !_notificationService.AreNotificationPermissionsEnabled();

	/// <summary>
	/// Pluralization of "month" for MonthsRemaining.
	/// </summary>
	public string MonthLabel => MonthsRemaining == 1 ? "month" : "months";

	[ObservableProperty]
	private string _motBranchName;

	[ObservableProperty]
	private DateTime _motBookedDate;

	[ObservableProperty]
	private string _branchId;

	[ObservableProperty]
	private bool _bookServiceVisible = true;

	[ObservableProperty]
	private string _currentState = "Loading";

	public MotHistoryViewModel(
		INavigationService navigationService,
		Microsoft.Maui.Storage.IPreferences preferences,
		IGatewayService gatewayService,
		IBookingService bookingService,
		INotificationService notificationService,
		IAnalyticsService analyticsService) : base(navigationService, preferences)
	{
		_gatewayService = gatewayService;
		_bookingService = bookingService;
		_notificationService = notificationService;
		_analyticsService = analyticsService;

		Title = "MOT";
	}

	public void Prepare(MotPageData motData)
	{
		_vehicleId = motData.VehicleId;
		_bookServiceEnabled = motData.BookServiceEnabled;

		// InitialiseAsync clears this busy flag at the end of both of its exit paths.
		IsBusy = true;
	}

	public override void ViewAppeared()
	{
		base.ViewAppeared();

		// Re-raised on every appearance because the value is read live from the notification
		// permissions, which the user may change in settings opened by
		// UpdateNotificationPreferences.
		OnPropertyChanged(nameof(ShowCanRemind));

		_analyticsService.LogScreenView("MOT");
	}

	public override async Task InitialiseAsync()
	{
		await base.InitialiseAsync().ConfigureAwait(false);

		_vehicle = await _gatewayService.GetVehiclePurchase(_vehicleId, false);

		if (_vehicle == null)
		{
			// With no vehicle, the page still reaches the Success state, showing no MOT data and
			// no booking.
			CurrentState = "Success";
			IsBusy = false;
			return;
		}

		VehicleDetails = new VehicleDetails(_vehicle);

		await SetupMotData(_vehicle).ConfigureAwait(false);

		CurrentState = "Success";

		IsBusy = false;
	}

	private async Task SetupMotData(Purchase car)
	{
		// Bookings are found by display registration, only the first one is used, and it is shown
		// only when ShowBooking is true.
		var bookings = this._gatewayService.GetMotBookings(car.DisplayRegistration);

		var booking = bookings.FirstOrDefault();

		if (booking != null && booking.ShowBooking)
		{
			MotBranchName = booking.BranchName;
			MotBookedDate = booking.AppointmentDateTime.Value;
			BranchId = booking.DmsBranchId;
			HasBooking = true;
		}

		// The MOT lookup prefers the private registration when the car has one, unlike the booking
		// lookup above.
		var registration = car.HasPrivateRegistration
			? car.PrivateRegistration
			: car.Registration;

		var motData = await _gatewayService.GetMot(registration, true);

		// Set before the null check so that the button state is correct even when no MOT data
		// comes back, and it is hidden whenever a booking exists.
		BookServiceVisible = _bookServiceEnabled && !HasBooking;

		if (motData == null)
		{
			return;
		}

		MotStatus = motData.MotStatus;
		MotDueDate = motData.MotTestDueDate;
		MonthsRemaining = motData.MotMonthsRemaining;

		// The Dangerous flag takes precedence over Type, so a comment with Dangerous set and Type
		// "MINOR" goes only into DangerousFails. Any type other than ADVISORY or MINOR lands in
		// MajorFails.
		foreach (var motTest in motData.MotTests)
		{
			foreach (var comment in motTest.RfrAndComments)
			{
				if (comment.Dangerous)
				{
					motTest.DangerousFails.Add(comment);
				}
				else
				{
					switch (comment.Type)
					{
						case "ADVISORY":
							motTest.Advisories.Add(comment);
							break;
						case "MINOR":
							motTest.MinorFails.Add(comment);
							break;
						default:
							motTest.MajorFails.Add(comment);
							break;
					}
				}
			}
		}

		// Assigned after every test's lists are filled, so that HasHistory and the bindings see
		// complete data.
		MotTests = motData.MotTests;
	}

	[RelayCommand]
	private async Task BookMot()
	{
		if (_vehicle != null)
		{
			await _bookingService.BookAService(_vehicle).ConfigureAwait(false);
		}
	}

	[RelayCommand]
	private void UpdateNotificationPreferences()
	{
		AppInfo.ShowSettingsUI();
	}

	[RelayCommand]
	private async Task ShowBranchDetails()
	{
		if (BranchId != null)
		{
			await NavigationService.NavigateToAsync<BranchesViewModel, string>(BranchId);
		}

		// Cleared whether or not navigation happened.
		IsBusy = false;
	}
}
