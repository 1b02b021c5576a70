/*
 * Backs the accident-support product screen. Prepare takes an optional vehicle id, loads that
 * vehicle's details through the gateway, and starts a background config lookup that may replace
 * the at-fault perks list. The accident reminders and not-at-fault perks are fixed text. The
 * hotline number is read from config only when the call command runs, and analytics events are
 * logged when the view appears and on each call attempt.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.Telephony;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Products
{
    public partial class DranoroViewModel : ViewModelBase, IViewModel<Guid?>
    {
        private readonly IGatewayService _gatewayService;
        private readonly ITelephoneService _telephoneService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IConfigService _configService;
        
        [ObservableProperty]
        private VehicleDetails? _vehicleDetails;

        [ObservableProperty]
        private bool _shouldShowVehicleDetails;

        /// <summary>
        /// Stays null when Prepare gets no id; in that case no details are loaded and
        /// ShouldShowVehicleDetails stays false.
        /// </summary>
        private Guid? _vehicleId;

        /// <summary>
        /// Builds a new array on every read, always with the same fixed text.
        /// </summary>
        public IEnumerable<string> AccidentReminders => new[]
        {
            "Swap contact details",
            "Swap insurance details",
            "Swap registration numbers",
            "Take pictures",
            "Don't admit fault"
        };

        public IEnumerable<string> NotAtFaultPerks => new[]
        {
            "Free recovery",
            "No insurance excess",
            "Personal injury compensation",
            "'Like-for-like' replacement vehicle"
        };

        /// <summary>
        /// Holds the empty array until the background lookup in Prepare finds a non-zero excess.
        /// </summary>
        [ObservableProperty]
        public IEnumerable<string> _atFaultPerks = Array.Empty<string>();

        public DranoroViewModel(
            IGatewayService gatewayService,
            INavigationService navigationService,
            IPreferences preferences,
            ITelephoneService telephoneService,
            IAnalyticsService analyticsService, IConfigService configService) : 
            base(navigationService, preferences)
        {
            _gatewayService = gatewayService;
            _telephoneService = telephoneService;
            Title = "My accident support";
            _analyticsService = analyticsService;
            _configService = configService;
        }

        public void Prepare(Guid? vehicleId)
        {
            _vehicleId = vehicleId;

            // Without an id there is nothing to load, so the page keeps its hidden details and
            // empty at-fault perks.
            if (!_vehicleId.HasValue)
                return;
            
            VehicleDetails = _gatewayService.GetVehicleDetails(_vehicleId.Value);

            ShouldShowVehicleDetails = true;
            
            // The task runs off the calling thread and is not awaited, so Prepare returns before
            // the perks are known. With SafeFireAndForget, an exception in the lookup is not
            // rethrown to Prepare's caller.
            Task.Run(async () =>
            {
                var excess = await _configService.GetNumberAsync("dranoro_fault_excess");
                if (excess != 0)
                {
                    // For example, an excess of 1500 yields "£1,500 towards your excess" under an
                    // English culture, because N0 adds group separators and drops decimals. A
                    // value of zero skips this and leaves the list empty.
                    AtFaultPerks = new [] {"Vehicle recovery", $"£{excess:N0} towards your excess", "Courtesy car"};
                }
            }).SafeFireAndForget();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            _analyticsService.LogScreenView("ProductsAssist");
        }

        [RelayCommand]
        public async Task CallHotline()
        {
            // Logged before the lookup, so the event is recorded even when no number is configured
            // and nothing is dialled.
            _analyticsService.LogAppEvent("DranoroCallNow");
            var dranoroNumber = await _configService.GetStringAsync("dranoro_number");
            if (dranoroNumber is not null)
            {
                _telephoneService.DialNumber(dranoroNumber);
            }
        }
    }
}
