/*
 * Drives a charge-booking form that either creates a new booking or edits an existing one. Prepare
 * fills the selections from the navigation parameters and from the cached gateway and charge data,
 * and InitialiseAsync then loads up to three previously used locations. The commands open modal
 * pickers for vehicle, location and time slot. ConfirmBooking validates those three choices, calls
 * the charge service, and on success broadcasts refresh messages and pops the page. A shared
 * _isExecuting flag stops the picker, close and cancel commands from overlapping. _isDirty is set
 * by the property-change hooks and cleared at the end of Prepare, so Close only asks before
 * discarding changes made after the form was prepared.
 */
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Enums;
using CustomerApp.Enums.Charge;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Models.Charge;
using CustomerApp.Models.NavigationParameters;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CustomerApp.ViewModels.Charge
{
    public sealed partial class BookChargeViewModel : ViewModelBase<BookChargeParameters>
    {
        private readonly IGatewayService _gatewayService;
        private readonly IChargeService _chargeService;
        private readonly IMessenger _messenger;
        private readonly IAnalyticsService _analyticsService;

        /// <summary>
        /// Set while a command awaits a modal or popup. SelectCar, SelectChargeLocation,
        /// SelectDate, Close and CancelSession each return at once while it is true. ConfirmBooking
        /// neither reads nor sets it.
        /// </summary>
        private bool _isExecuting;
        /// <summary>
        /// Set to true by the three OnSelected...Changed hooks. Prepare clears it after its own
        /// assignments, so prefilled values do not count as user changes.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Built in Prepare from the gateway's electric vehicles. Its length decides whether the
        /// vehicle picker is enabled, and whether a single vehicle is chosen automatically.
        /// </summary>
        private VehicleSelection[] _electricVehicles = [];
        /// <summary>
        /// Filled by InitialiseAsync. When it is empty, SelectChargeLocation opens the map instead
        /// of the list picker.
        /// </summary>
        private ChargeLocation[] _previouslyUsedLocations = [];

        /// <summary>
        /// Taken from the booking being edited or from the time picker's result. It is passed back
        /// to the time picker and to the create or update call.
        /// </summary>
        private ConnectorType? _selectedConnectorType;
        /// <summary>
        /// Only set in edit mode. ConfirmBooking reads its Value when updating, and CancelSession
        /// does nothing while it is null.
        /// </summary>
        private Guid? _bookingId;

        public BookChargeViewModel(
            INavigationService navigationService,
            Microsoft.Maui.Storage.IPreferences preferences,
            IGatewayService gatewayService,
            IMessenger messenger,
            IChargeService chargeService,
            IAnalyticsService analyticsService) : base(navigationService, preferences)
        {
            _gatewayService = gatewayService;
            _chargeService = chargeService;
            _messenger = messenger;
            _analyticsService = analyticsService;
        }

        [ObservableProperty]
        private SelectableSlot? _selectedSlot;

        [ObservableProperty]
        private ChargeLocation? _selectedLocation;

        [ObservableProperty]
        private VehicleSelection? _selectedVehicle;

        /// <summary>
        /// Becomes false in Prepare when the caller supplies a location. Nothing in this class sets
        /// it back to true.
        /// </summary>
        [ObservableProperty]
        private bool _isLocationEditable = true;

        [ObservableProperty]
        private bool _canSelectVehicle = true;

        [ObservableProperty]
        private bool _showSelectVehicleError;

        [ObservableProperty]
        private bool _showSelectLocationError;

        [ObservableProperty]
        private bool _showSelectTimeError;

        [ObservableProperty]
        private bool _editMode;

        /// <summary>
        /// For example, with one electric vehicle and no booking, CanSelectVehicle becomes false
        /// and that vehicle is selected. In edit mode nothing is auto-picked, and the vehicle comes
        /// from the cached purchase instead.
        /// </summary>
        public override void Prepare(BookChargeParameters parameter)
        {
            SelectedLocation = parameter.ChargeLocation;

            if (SelectedLocation is not null)
                IsLocationEditable = false;

            EditMode = parameter.ChargeBooking is not null;

            GetElectricVehicleSelections();

            CanSelectVehicle = _electricVehicles.Length > 1;

            // Auto-selection is skipped when editing, so the booking's own vehicle is not
            // overwritten.
            if (!EditMode && _electricVehicles.Length == 1)
            {
                SelectedVehicle = _electricVehicles[0];
            }

            // A new booking stops here, with only the location and vehicle defaults applied.
            if (parameter.ChargeBooking is null)
            {
                _isDirty = false;
                return;
            }

            ChargeBooking chargeBooking = parameter.ChargeBooking;

            _bookingId = chargeBooking.BookingId;
            _selectedConnectorType = chargeBooking.ConnectorType;
            // Replaces any location from the parameter with the cached location matching the
            // booking's LocationId. The result is null if that location is not in the cache.
            SelectedLocation = _chargeService.GetCachedChargeLocations().FirstOrDefault(x => x.Id == chargeBooking.LocationId);
            SelectedSlot = chargeBooking.Slot;

            // If no cached purchase exists for the booking's vehicle, SelectedVehicle keeps
            // whatever was set above, which in edit mode is nothing.
            Models.Dashboard.Purchase? purchase = _gatewayService.GetCachedVehiclePurchase(chargeBooking.VehicleId);

            if (purchase is not null)
            {
                SelectedVehicle = new VehicleSelection(purchase.VehicleId, purchase.DisplayRegistration ?? string.Empty, purchase.MakeAndModel);
            }

            // The assignments above fired the change hooks, so the flag is reset here to treat the
            // loaded booking as unchanged.
            _isDirty = false;
        }

        public override async Task InitialiseAsync()
        {
            await base.InitialiseAsync();
            // The final flag is false here. ConfirmBooking makes the same call with true after a
            // successful booking.
            _previouslyUsedLocations = await _chargeService.GetPreviouslyUsedChargeLocations(3, false);
        }

        [RelayCommand]
        private async Task SelectCar()
        {
            if (_isExecuting)
                return;

            _isExecuting = true;

            ResetValidation();

            // Passes the full vehicle list together with the current choice. A null result means
            // the modal was dismissed, and the current vehicle is kept.
            VehicleSelection? selectedCar = await NavigationService.NavigateToModalAsync<SelectChargeCarViewModel, Tuple<VehicleSelection[], VehicleSelection?>, VehicleSelection>(new Tuple<VehicleSelection[], VehicleSelection?>(_electricVehicles, SelectedVehicle));

            if (selectedCar is not null)
            {
                SelectedVehicle = selectedCar;
            }

            _isExecuting = false;
        }

        [RelayCommand]
        private async Task SelectChargeLocation()
        {
            if (_isExecuting)
                return;

            _isExecuting = true;

            ResetValidation();

            ChargeLocation? locationResult;

            // Matches only a non-null, non-empty array.
            if (_previouslyUsedLocations is not null and not [])
            {
                if (SelectedLocation is not null)
                {
                    // Marks the currently chosen location in the shared list so the picker can
                    // show it as selected. Every other entry is unmarked.
                    foreach (ChargeLocation location in _previouslyUsedLocations)
                        location.IsSelected = SelectedLocation.Id == location.Id;
                }

                locationResult = await NavigationService.NavigateToModalAsync<SelectChargeLocationViewModel, IList<ChargeLocation>, ChargeLocation>(_previouslyUsedLocations);
            }
            else
            {
                locationResult = await NavigationService.NavigateToModalAsync<ChargeMapViewModel, ChargeLocation>();
            }

            if (locationResult is not null)
            {
                SelectedLocation = locationResult;
                // A slot chosen for the previous location no longer applies, so it is cleared.
                // This also marks the form dirty.
                SelectedSlot = null;
            }

            _isExecuting = false;
        }

        /// <summary>
        /// The incoming slot is handed to the date picker as its starting selection.
        /// </summary>
        [RelayCommand]
        private async Task SelectDate(SelectableSlot? selectedSlot)
        {
            if (_isExecuting)
                return;

            _isExecuting = true;

            ResetValidation();

            // A location is the only prerequisite checked before opening the time picker.
            if (SelectedLocation is null)
            {
                ShowSelectLocationError = true;
                _isExecuting = false;
                return;
            }

            SelectChargeTimeParameters parameters = new(SelectedVehicle!)
            {
                ChargeLocation = SelectedLocation,
                SelectedSlot = selectedSlot,
                ConnectorType = _selectedConnectorType,
            };

            SelectedChargeSlotResult? selectedSlotResult = await NavigationService.NavigateToModalAsync<SelectChargeDateViewModel, SelectChargeTimeParameters, SelectedChargeSlotResult>(parameters);

            if (selectedSlotResult is not null)
            {
                // The picker returns the connector type together with the slot, and both replace
                // the current values.
                _selectedConnectorType = selectedSlotResult.SelectedConnectorType;
                SelectedSlot = selectedSlotResult.SelectedSlot;
                ShowSelectTimeError = false;
            }

            _isExecuting = false;
        }

        [RelayCommand]
        private async Task ConfirmBooking()
        {
            // All three flags are evaluated before returning, so every missing choice shows its
            // error at the same time.
            ShowSelectVehicleError = SelectedVehicle is null;
            ShowSelectLocationError = SelectedLocation is null;
            ShowSelectTimeError = SelectedSlot is null;

            if (ShowSelectLocationError || ShowSelectTimeError || ShowSelectVehicleError)
                return;

            // The update call yields a bool directly. The create call yields an object, and
            // success there means it is not null.
            bool isSuccess = EditMode
                ? await _chargeService.UpdateChargeBooking(_bookingId!.Value, SelectedVehicle!.Id, SelectedLocation!.Id, SelectedSlot!.StartTime, SelectedSlot.Duration, SelectedVehicle.Registration, _selectedConnectorType)
                : await _chargeService.CreateChargeBooking(SelectedVehicle!.Id, SelectedLocation!.Id, SelectedSlot!.StartTime, SelectedSlot.Duration, SelectedVehicle.Registration, _selectedConnectorType) is not null;

            if(isSuccess)
            {
                _analyticsService.LogAppEvent(EditMode ? "ChargeBookingUpdated" : "ChargeBookingCreated");
                _messenger.Send(new RefreshChargeDataMessage(true));
                _messenger.Send(new UpdateDashboardMessage(true));

                // Not awaited, so the pop and snackbar below go ahead before it completes. Its
                // result is not stored in _previouslyUsedLocations.
                _chargeService.GetPreviouslyUsedChargeLocations(3, true).SafeFireAndForget();
                // The page is popped before the snackbar is shown, so the message appears over the
                // previous page.
                await NavigationService.PopAsync();
                await NavigationService.ShowSnackbar($"Booking {(EditMode ? "updated" : "created")}", SnackbarType.Success);
            }
            else
            {
                await NavigationService.ShowSnackbar($"Unable to {(EditMode ? "update" : "create")} session", SnackbarType.Warning);
            }
        }

        [RelayCommand]
        private async Task Close()
        {
            if (_isExecuting)
                return;

            _isExecuting = true;

            // A form with no changes since Prepare closes without asking.
            if (_isDirty)
            {
                LoseProgressParameters loseProgressParameters = new("Are you sure?",
                                                                    "You will lose your progress and have to start your booking again.",
                                                                    "Cancel booking",
                                                                    "Go back",
                                                                    false);

                // Edit mode swaps in wording about unsaved changes, plus a different final
                // argument.
                if (EditMode)
                {
                    loseProgressParameters = new("Do you want to exit?",
                                                 "You have unsaved changes that will be lost.",
                                                 "Yes", "No, go back", true);
                }

                // A true result means the user chose to discard. Anything else keeps the page open
                // and releases the flag.
                bool loseProgress = await NavigationService.NavigateToPopupAsync<LoseProgressViewModel, LoseProgressParameters, bool>(loseProgressParameters);

                if (!loseProgress)
                {
                    _isExecuting = false;
                    return;
                }
            }

            await NavigationService.PopAsync();
            _isExecuting = false;
        }

        [RelayCommand]
        private async Task CancelSession()
        {
            // Only an existing booking, identified by _bookingId, can be cancelled.
            if (_isExecuting || _bookingId is null)
                return;

            _isExecuting = true;

            bool shouldCancel = await NavigationService.ShowConfirmationPopup("Are you sure you want to cancel this session?",
                                                                              null,
                                                                              "Yes, cancel session",
                                                                              ButtonState.Destructive);

            // Declining the confirmation leaves the page open and only clears the flag.
            if (shouldCancel)
            {
                if (await _chargeService.DeleteChargeBooking(_bookingId.Value))
                {
                    _analyticsService.LogAppEvent("ChargeBookingDeleted");

                    _messenger.Send(new RefreshChargeDataMessage(true));
                    _messenger.Send(new UpdateDashboardMessage(true));
                    await NavigationService.PopAsync();
                    await NavigationService.ShowSnackbar("Session deleted", SnackbarType.Success);
                }
                else
                {
                    // The page is popped on failure too, and the warning snackbar is shown
                    // afterwards.
                    await NavigationService.PopAsync();
                    await NavigationService.ShowSnackbar("Session not deleted", SnackbarType.Warning, "Please try again later or contact our support team");
                }
            }

            _isExecuting = false;
        }

        /// <summary>
        /// Each purchase becomes a VehicleSelection, with an empty string used for a missing
        /// registration. The array is rebuilt on every Prepare.
        /// </summary>
        private void GetElectricVehicleSelections()
        {
            Models.Dashboard.Purchase[]? evPurchases = _gatewayService.GetElectricVehicles();
            _electricVehicles = evPurchases.Select(v => new VehicleSelection(v.VehicleId, v.DisplayRegistration ?? string.Empty, v.MakeAndModel)).ToArray();
        }

        /// <summary>
        /// Called at the start of each picker command, so errors from an earlier ConfirmBooking
        /// attempt disappear once the user starts correcting the form.
        /// </summary>
        private void ResetValidation()
        {
            ShowSelectVehicleError = false;
            ShowSelectLocationError = false;
            ShowSelectTimeError = false;
        }

        /// <summary>
        /// This hook and the two below are invoked by the generated property setters when the value
        /// changes, and each marks the form dirty for Close.
        /// </summary>
        partial void OnSelectedSlotChanged(SelectableSlot? value)
        {
            _isDirty = true;
        }

        partial void OnSelectedLocationChanged(ChargeLocation? value)
        {
            _isDirty = true;
        }

        partial void OnSelectedVehicleChanged(VehicleSelection? value)
        {
            _isDirty = true;
        }
    }
}
