/*
 * Drives a dashboard servicing card for one purchase. SetupServicing copies the miles and months
 * counters from the purchase's servicing data and clamps negative overdue counters to zero. It
 * then picks one of three displays (booking, overdue notice or gauge) and mirrors the choice in
 * the State string. DisplayMiles and DisplayMonths switch the gauge between units using those
 * stored counters, so they show meaningful values only after SetupServicing has run.
 * NavigateToServicingAsync reads a config flag and opens the servicing page for the stored
 * purchase.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Dashboard
{
	public sealed partial class ServicingCardViewModel : BaseCardViewModel
	{
		private readonly INavigationService _navigationService;
		private readonly IConfigService _configService;
		private readonly IGatewayService _gatewayService;
		private Models.Dashboard.Purchase _purchase;

		private int _serviceDueInMonths;
		private int _serviceMonthInterval;

		private double _serviceDueInMiles;
		private double _serviceMilesInterval;
		private double _currentMiles;

		[ObservableProperty] private bool _milesSelected;

		[ObservableProperty] private bool _servicingOverdue;
		[ObservableProperty] private int _serviceDueInUnits;
		[ObservableProperty] private int _totalServiceUnits;

		[ObservableProperty] private bool _showBooked;
		[ObservableProperty] private bool _showGauge;
		[ObservableProperty] private bool _ShowOverdue;
		[ObservableProperty] private Booking? _servicingBooking;
		[ObservableProperty] private string _state;

		public ServicingCardViewModel(
			INavigationService navigationService,
			IGatewayService gatewayService,
			IConfigService configService)
		{
			_navigationService = navigationService;
			_configService = configService;
			_gatewayService = gatewayService;
		}


		/// <summary>
		/// The purchase is stored before the null check, so navigation still works when there is no
		/// servicing data, but then no flags or State are set.
		/// </summary>
		public void SetupServicing(Models.Dashboard.Purchase purchase)
		{
			_purchase = purchase;

			Servicing servicing = purchase.Servicing;

			if (servicing == null)
			{
				return;
			}

			_serviceDueInMonths = servicing.ServiceDueInMonths;
			_serviceMonthInterval = servicing.ServiceInterval;

			_serviceDueInMiles = servicing.ServiceDueInMiles;
			_serviceMilesInterval = servicing.ServiceMilesInterval;
			_currentMiles = purchase.ReportedMileage;

			if (servicing.ServiceStatus == ServiceStatus.OverDue)
			{
				ServicingOverdue = true;
				// If both counters are negative, DisplayMonths runs last and the months view is
				// the one left showing.
				if (_serviceDueInMiles < 0)
				{
					_serviceDueInMiles = 0;
					DisplayMiles();
				}
				if (_serviceDueInMonths < 0)
				{
					_serviceDueInMonths = 0;
					DisplayMonths();
				}
			}
			else
			{
				ServicingOverdue = false;
			}

			// Only the first booking for the registration is considered, and FirstOrDefault yields
			// null when there is none.
			var booking = _gatewayService.GetServiceBookings(purchase.DisplayRegistration).FirstOrDefault();

			// A displayable booking takes priority over the overdue state.
			if (booking != null && booking.ShowBooking)
			{
				ServicingBooking = booking;

				ShowBooked = true;
				ShowOverdue = false;
				ShowGauge = false;
			}
			else if (ServicingOverdue)
			{
				ShowOverdue = true;
				ShowBooked = false;
				ShowGauge = false;
			}
			else
			{

				// Each remainder becomes the percentage of its interval still left, and the unit
				// with the smaller share is shown, with ties going to miles. Example: 3000 of
				// 10000 miles is 30% and 6 of 12 months is 50%, so miles are shown.
				double milesPercentage = (_serviceDueInMiles / _serviceMilesInterval) * 100;
				double monthsPercnetage = ((double)_serviceDueInMonths / (_serviceMonthInterval)) * 100;

				if (milesPercentage <= monthsPercnetage)
				{
					DisplayMiles();
				}
				else
				{
					DisplayMonths();
				}
				ShowGauge = true;
				ShowBooked = false;
				ShowOverdue = false;
			}


			// Every branch above sets exactly one flag true, so State always receives one of the
			// three values here.
			if (ShowGauge)
			{
				State = "Gauge";
			}
			else if (ShowBooked)
			{
				State = "Booked";
			}
			else if (ShowOverdue)
			{
				State = "Overdue";
			}
		}

		public string BranchName => ServicingBooking?.BranchName;
		public DateTime? AppointmentDateTime => ServicingBooking?.AppointmentDateTime;

		[RelayCommand]
		public void DisplayMiles()
		{
			MilesSelected = true;
			// The int casts truncate toward zero, so 2500.9 miles shows as 2500.
			TotalServiceUnits = (int)_serviceMilesInterval;
			ServiceDueInUnits = (int)_serviceDueInMiles;
		}

		[RelayCommand]
		public void DisplayMonths()
		{
			MilesSelected = false;
			TotalServiceUnits = _serviceMonthInterval;
			ServiceDueInUnits = _serviceDueInMonths;
		}

		[RelayCommand]
		public async Task NavigateToServicingAsync()
		{
			if (_purchase is { })
			{
				// Nothing happens if SetupServicing was never called, because _purchase is then
				// null.
				var enableServicingBooking = await _configService.GetBoolAsync("book_service_enabled");
				var servicePopUpData = new ServicePageData(_purchase.VehicleId, enableServicingBooking);
				await _navigationService.NavigateToAsync<ServicingViewModel, ServicePageData>(servicePopUpData);
			}
		}
	}
}
