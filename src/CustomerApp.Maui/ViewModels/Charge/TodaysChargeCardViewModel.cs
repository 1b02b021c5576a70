/*
 * Drives a card for today's charge booking. SetupBookings picks one booking from the list, and
 * SetupSelectedBooking reloads it from the charge service and maps its status onto the
 * SessionState string the view binds to. For a pending booking, a chain of one-shot timers moves
 * the card through three steps: editable while more than 30 minutes remain before start, then
 * locked, then from 15 minutes before start it polls the service each minute until a
 * pay-and-charge URL appears. After the booking's end it marks the booking missed. All scheduling
 * shares one timer field, so arming any step cancels whatever was pending.
 */
using System.ComponentModel.DataAnnotations;
using System.Timers;
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Attributes;
using CustomerApp.DateTimeProvider;
using CustomerApp.Enums;
using CustomerApp.Enums.Charge;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Models.Charge;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SupportService;
using CustomerApp.ViewModels.Charge;
using Microsoft.Maui.Storage;
using Timer = System.Timers.Timer;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class TodaysChargeCardViewModel : ViewModelFormBase
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IChargeService _chargeService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly ISupportService _supportService;
    private readonly IMessenger _messenger;
    private readonly IPreferences _preferences;
    /// <summary>
    /// The single pending one-shot timer. SetTimer replaces it and StopTimer clears it, so at most
    /// one scheduled callback exists at a time.
    /// </summary>
    private Timer? _sessionTimer;
    
    /// <summary>
    /// Re-entry guard shared by EditBooking and StopChargeAsync. While either awaits a modal or
    /// popup, both commands return immediately.
    /// </summary>
    private bool _isExecuting;
    /// <summary>
    /// Set when the state becomes Started and read when it becomes Finished. If Finished is reached
    /// without Started in this instance, the duration computes as 0 minutes.
    /// </summary>
    private DateTime? _timeStarted;
    
    /// <summary>
    /// Starts as an empty booking so the derived registration, branch and id properties have values
    /// before SetupSelectedBooking assigns a fetched one.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedRegNumber))]
    [NotifyPropertyChangedFor(nameof(SelectedBranchName))]
    [NotifyPropertyChangedFor(nameof(SelectedChargeBookingId))]
    private ChargeBooking _selectedChargeBooking = new() 
    {
        BookingId = Guid.Empty,
        Registration = string.Empty,
        EvseName = string.Empty,
        AppointmentStartDateTime = default,
        AppointmentEndDateTime = default,
        LocationName = string.Empty
    };
    
    private ChargeBooking[] _bookings = Array.Empty<ChargeBooking>();

    [ObservableProperty]
    private string _chargingDateTimeText = string.Empty;

    [ObservableProperty]
    private string _chargeDuration = string.Empty;

    [ObservableProperty]
    private bool _showCard;

    [ObservableProperty]
    private bool _suddenStopVisible;
    
    [ObservableProperty]
    private bool _canEdit;
    
    /// <summary>
    /// Holds a state name for the view. It is the enum member name in every case except Started,
    /// which is written as "InProgress".
    /// </summary>
    [ObservableProperty] 
    private string _sessionState = nameof(ChargeSession.LaterToday);
    
    [ObservableProperty]
    [MoreDetailsRequired(nameof(SomethingElseSelected), ErrorMessage = "Please tell us more about what happened")]
    private string? _feedbackText;
    
    [ObservableProperty]
    [Required(ErrorMessage = "Please select an issue")]
    private SelectableItem? _selectedFeedbackOption;
    
    [ObservableProperty]
    private string _errorMessage;

    [ObservableProperty]
    private bool _errorVisible;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SomethingElseNotSelected))]
    private bool _somethingElseSelected;

    public Guid SelectedChargeBookingId => SelectedChargeBooking.BookingId;

    public TodaysChargeCardViewModel(INavigationService navigationService,
        IMessenger messenger, IPreferences preferences, 
        IAnalyticsService analyticsService, IChargeService chargeService, IDateTimeProvider dateTimeProvider,
        ISupportService supportService)
        : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
        _chargeService = chargeService;
        _dateTimeProvider = dateTimeProvider;
        _supportService = supportService;
        _messenger = messenger;
        _preferences = preferences;

        // "Something else" is matched by its exact display text in FeedbackQuestionSelected and
        // SubmitFeedback, so rewording it means changing those comparisons too.
        FeedbackQuestions = new SelectableItem[]
        {
            new("I forgot about this session"),
            new("I wasn’t able to start the charging session"),
            new("The charger wasn’t available when I arrived"),
            new("Something else")
        };
    }
    
    public string SelectedRegNumber => SelectedChargeBooking.Registration;

    public string SelectedBranchName => SelectedChargeBooking.LocationName;
    
    public SelectableItem[] FeedbackQuestions { get; }

    public bool SomethingElseNotSelected => !SomethingElseSelected;

    /// <summary>
    /// Replaces the stored list and hides the card when GetActiveBooking finds nothing. Any timer
    /// already armed is left running.
    /// </summary>
    public async Task SetupBookings(ChargeBooking[] bookings)
    {
        _bookings = bookings;
        var booking = GetActiveBooking();

        if (booking == null)
        {
            ShowCard = false;
            return;
        }
        
       await SetupSelectedBooking(booking);
    }

    private async Task SetupSelectedBooking(ChargeBooking booking)
    {
        // Fetches fresh details by id with an empty second argument. A null result returns early,
        // leaving the previous selection and ShowCard untouched.
        var selectedBooking = await _chargeService.GetChargeBooking(booking.BookingId, string.Empty);

        if (selectedBooking == null)
        {
            return;
        }

        SelectedChargeBooking = selectedBooking;
        ShowCard = true;
        ChargingDateTimeText =
            $"Today {SelectedChargeBooking.AppointmentStartDateTime:HH:mm} - {SelectedChargeBooking.AppointmentEndDateTime:HH:mm}";

        // Only a Pending booking, or an unrecognised status, starts the edit/start timer chain and
        // reads the ShowSuddenStop preference.
        switch (SelectedChargeBooking.Status)
        {
            case ChargeBookingStatus.Expired:
                SetState(ChargeSession.Missed);
                break;
            case ChargeBookingStatus.Ongoing:
                SetState(ChargeSession.Started);
                break;
            case ChargeBookingStatus.Pending:
            default:
                SetState(ChargeSession.LaterToday);
                CheckIfCanEditOrStartSession();
                SuddenStopVisible = BasePreferences.Get<bool>("ShowSuddenStop", false);
                break;
        }
    }

    /// <summary>
    /// Picks one booking for today in priority order: ongoing first, then the latest expired one
    /// (unless feedback already covers it or another booking starts within 30 minutes), then the
    /// earliest future one.
    /// </summary>
    public ChargeBooking? GetActiveBooking()
    {
        var currentTime = _dateTimeProvider.GetNow();

        // Keeps bookings whose start falls on today's date and that are neither Completed nor
        // Cancelled. Every later step selects only from this list.
        var todaysBookings = _bookings
            .Where(b =>
                b.AppointmentStartDateTime.Date == currentTime.Date
                && b.Status != ChargeBookingStatus.Completed
                && b.Status != ChargeBookingStatus.Cancelled)
            .ToList();
        

        // get ongoing booking
        var ongoingBooking = todaysBookings.FirstOrDefault(b =>
            b.Status == ChargeBookingStatus.Ongoing ||
            b.AppointmentStartDateTime < currentTime && b.AppointmentEndDateTime > currentTime);

        // A booking counts as ongoing either by status or because now lies strictly inside its
        // start-end window, whatever its status.
        if (ongoingBooking != null)
        {
            return ongoingBooking;
        }

        // get recently expired booking
        
        var recentlyExpired = todaysBookings
            .Where(b => b.Status == ChargeBookingStatus.Expired)
            .OrderByDescending(b => b.AppointmentStartDateTime)
            .FirstOrDefault();

        // DateTime.MinValue when feedback was never submitted, so the comparison below can never
        // hide an expired booking.
        var feedbackLastSubmittedTime = _preferences.Get<DateTime>("ChargeMissedFeedbackLastSubmittedTime", DateTime.MinValue);

        // Feedback submitted after an expired booking's end means it has been answered, so it is
        // no longer shown. Feedback at exactly the end time does not count.
        if (recentlyExpired != null && feedbackLastSubmittedTime > recentlyExpired.AppointmentEndDateTime)
        {
            recentlyExpired = null;
        }

        if (recentlyExpired != null)
        {
            var upcomingBooking = todaysBookings
                .Where(b => b.AppointmentStartDateTime > currentTime)
                .OrderBy(b => b.AppointmentStartDateTime)
                .FirstOrDefault();

            if (upcomingBooking != null)
            {
                // Example: now 14:00, a booking expired at 13:00 and the next starts at 14:20.
                // That gives 20 minutes, so the upcoming booking wins. Were it at 14:45 (45
                // minutes), the expired booking would be returned.
                var minutesUntilStart = (upcomingBooking.AppointmentStartDateTime - currentTime).TotalMinutes;

                if (minutesUntilStart <= 30)
                {
                    return upcomingBooking;
                }
            }

            return recentlyExpired;
        }

        // get earliest booking for today
        var earliestBooking = todaysBookings.Where(b => b.AppointmentStartDateTime > currentTime)
            .OrderBy(b => b.AppointmentStartDateTime)
            .FirstOrDefault();

        // Null when no booking starts later today, which makes SetupBookings hide the card.
        return earliestBooking;
    }
    
    public void DisconnectTimer() => StopTimer();
    
    /// <summary>
    /// Decides edit/start state from the time left before start and re-arms itself at each
    /// threshold. Example: 50 minutes left gives CanEdit true and a 20-minute timer. At 30 minutes
    /// it gives CanEdit false and a 15-minute timer. At 15 minutes or less it calls
    /// EnableStartSession. Exactly 30 minutes already counts as locked.
    /// </summary>
    public void CheckIfCanEditOrStartSession()
    {
        var interval = GetIntervalBeforeSessionStart();

        switch (interval)
        {
            case > 30.0 * 60 * 1000:
                CanEdit = true;
                var initialInterval = interval - (30.0 * 60 * 1000);
                SetTimer(initialInterval, (_, _) => CheckIfCanEditOrStartSession());
                break;
            case <= 30.0 * 60 * 1000 and > 15.0 * 60 * 1000:
                CanEdit = false;
                var secondInterval = interval - (15.0 * 60 * 1000);
                SetTimer(secondInterval, (_, _) => CheckIfCanEditOrStartSession());
                break;
            default:
                CanEdit = false;
                // Not awaited, so this method stays synchronous and can run directly as a timer
                // callback.
                EnableStartSession().SafeFireAndForget();
                break;
        }
    }

    /// <summary>
    /// Treats a non-empty PayAndChargeUrl on the refreshed booking as the signal that charging can
    /// begin. Without one it re-polls every 60 seconds, with no retry limit.
    /// </summary>
    private async Task EnableStartSession()
    {
        var updatedChargeBooking = await _chargeService.GetChargeBooking(SelectedChargeBooking.BookingId, string.Empty);

        if (!string.IsNullOrEmpty(updatedChargeBooking?.PayAndChargeUrl))
        {
            SelectedChargeBooking = updatedChargeBooking;
            // Moving to CanBeStarted arms the missed-session timer, which replaces the polling
            // timer.
            SetState(ChargeSession.CanBeStarted);
        }
        else
        {
            SetTimer(60 * 1000, (_, _) => EnableStartSession().SafeFireAndForget());
        }
    }

    [RelayCommand]
    private async Task EditBooking()
    {
        if (_isExecuting)
            return;
        
        // Uses the same 30-minute threshold as CanEdit. GetIntervalBeforeSessionStart returns 0
        // once the start has passed, so past bookings are refused as well.
        if (GetIntervalBeforeSessionStart() < 30.0 * 60 * 1000)
        {
            await NavigationService.ShowErrorPopup("This booking can no longer be edited",
                "As this session starts within the next 30 minutes it can no longer be edited.");
            return;
        }

        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        // Set only after the checks, so their early returns never leave the guard on. It is
        // cleared when the modal navigation completes.
        _isExecuting = true;
        
        var bookChargeParams = new BookChargeParameters 
        {
            ChargeBooking = SelectedChargeBooking
        };
        
        await NavigationService.NavigateToModalAsync<BookChargeViewModel, BookChargeParameters>(bookChargeParams);

        _isExecuting = false;
    }

    [RelayCommand]
    private async Task NavigateToMapAsync()
    {
        // Looks the booking's location up in the service's cached locations by LocationId. No
        // match or a blank postcode silently does nothing.
        var bookedLocation = _chargeService.GetCachedChargeLocations().FirstOrDefault(x => x.Id == SelectedChargeBooking.LocationId);
        var postCode = bookedLocation?.Postcode;
        
        if (string.IsNullOrWhiteSpace(postCode))
        {
            return;
        }
        
        await NavigationService.OpenExternalMaps(postCode).ConfigureAwait(false);
    }

    [RelayCommand]
    private async Task StartChargeAsync()
    {
        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        // Set before opening the web view, so _timeStarted records when the user launched
        // charging, not when the page returned.
        SetState(ChargeSession.Started);
        
        var redirectUrl = SelectedChargeBooking.PayAndChargeUrl.Replace("ACTEST04", "AC_TEST_01");
        
        // The web view's string result is passed on as the second argument of GetChargeBooking. A
        // null result skips the refresh. The refreshed booking replaces the selection without
        // changing SessionState.
        var sessionResult = await NavigationService.NavigateToAsync<ChargeWebviewViewModel, string, string>(redirectUrl); 
        
        Console.WriteLine(sessionResult);
        
        if (sessionResult != null)
        {
            var chargeBooking = await _chargeService.GetChargeBooking(SelectedChargeBooking.BookingId, sessionResult);
            
            if (chargeBooking != null)
                SelectedChargeBooking = chargeBooking;
        }
    }

    [RelayCommand]
    private async Task StopChargeAsync()
    {
        if (_isExecuting)
            return;
        
        _isExecuting = true;

        // Only an accepted confirmation calls the service, and only a successful stop moves the
        // card to Finished.
        var userAccepted = await NavigationService.ShowConfirmationPopup(
            "Are you sure you want to end your charging session?",
            acceptButtonText: "Yes, end charging session",
            state: ButtonState.Neutral);

        if (userAccepted)
        {
            var finishedSessionSuccessfully = await _chargeService.StopChargeSession(SelectedChargeBooking.BookingId);
            
            if (finishedSessionSuccessfully)
            {
                SetState(ChargeSession.Finished);
                await NavigationService.ShowSuccessPopup("Session complete",
                    "Your session has now finished.\n Thank you for using Voltway Charge!")
                    .ConfigureAwait(false);
            }
            else
            {
                await NavigationService.ShowErrorPopup("Error", "An error occured, please contact our support team");
            }

        }
            
        _isExecuting = false;
    }

    [RelayCommand]
    private async Task Support()
    {
        await Task.CompletedTask;
    }

    [RelayCommand]
    private void FeedbackQuestionSelected(SelectableItem question)
    {
        // Clears every option before marking the chosen one, so at most one item is selected, and
        // resets the "something else" flag and any shown error.
        ErrorVisible = false;
        SomethingElseSelected = false;
        
        foreach (var item in FeedbackQuestions)
        {
            item.IsSelected = false;
        }
            
        question.IsSelected = true;

        SelectedFeedbackOption = question;

        if (question.DisplayValue == "Something else")
        {
            SomethingElseSelected = true;
        }
    }

    [RelayCommand]
    private async Task SubmitFeedback()
    {
        // Runs the property validation attributes. Which message is shown depends on whether the
        // free-text option is chosen.
        ValidateAllProperties();

        if (HasErrors)
        {
            ErrorVisible = true;
            ErrorMessage = SomethingElseSelected
                ? "Please tell us more about what happened"
                : "Please select a reason";

            return;
        }

        if (!IsConnected)
        {
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        if (ErrorVisible)
        {
            ErrorVisible = false;
        }

        // Sends the typed text for "Something else", otherwise the option's own wording. The
        // null-forgiving operators rely on validation having passed above.
        var feedbackText = SelectedFeedbackOption!.DisplayValue == "Something else"
            ? FeedbackText
            : SelectedFeedbackOption.DisplayValue;

        var feedbackResult = await _supportService.SendMissedChargedFeedback(feedbackText!, SelectedChargeBooking.Registration);

        if (feedbackResult.Success)
        {
            await NavigationService.ShowSuccessPopup("Feedback submitted", string.Empty).ConfigureAwait(false);
            // Stored in local time and later compared in GetActiveBooking against the expired
            // booking's end time to hide it from the card.
            _preferences.Set("ChargeMissedFeedbackLastSubmittedTime", DateTime.Now);
            // Asks listeners to reload charge data, which lets the card move on from the answered
            // missed booking.
            _messenger.Send(new RefreshChargeDataMessage(true));
        }
        else
        {
            await NavigationService.ShowErrorPopup(string.Empty, "Your feedback could not be submitted at this time, please try again later");
        }
    }

    [RelayCommand]
    private async Task ForceStop()
    {
        // Cancels any pending step first. SetState(Finished) below then arms its own five-minute
        // refresh timer.
        StopTimer();
        
        await NavigationService.ShowWarningPopup("Charging stopped",
            "Your charging session was ended unexpectedly.");
        
        SetState(ChargeSession.Finished);

        _analyticsService.LogAppEvent("SuddenChargeSessionStop");
        _analyticsService.TrackException(new Exception("Sudden stop occurred"));
        
        SuddenStopVisible = false;
    }

    [RelayCommand]
    private async Task ViewReceipt()
    {
        await Task.CompletedTask;
    }

    private void StartTimerToCheckForMissedSession()
    {
        StopTimer();

        // Milliseconds until the booking ends, clamped to 1 because System.Timers.Timer rejects an
        // interval of zero or less. An already ended booking is therefore checked almost at once.
        var intervalToLookForMissedSessions = (SelectedChargeBooking.AppointmentEndDateTime - DateTime.Now).TotalMilliseconds;
        intervalToLookForMissedSessions = intervalToLookForMissedSessions > 0 ? intervalToLookForMissedSessions : 1;

        SetTimer(intervalToLookForMissedSessions, (_, _) =>
        {
            var booking = SelectedChargeBooking;
            // Reads the booking at fire time, so a status refreshed in the meantime to anything
            // other than Pending prevents the Missed state.
            if (booking.AppointmentEndDateTime < DateTime.Now && booking.Status == ChargeBookingStatus.Pending)
            {
                SetState(ChargeSession.Missed);
            }
        });
    }

    private void SetState(ChargeSession chargeSession)
    {
        // Resets the time-range text on every transition. The Started case then overrides it with
        // the end time.
        ChargingDateTimeText = 
            $"Today {SelectedChargeBooking.AppointmentStartDateTime:HH:mm} - {SelectedChargeBooking.AppointmentEndDateTime:HH:mm}";
        
        switch (chargeSession)
        {
            case ChargeSession.LaterToday:
                SessionState = nameof(ChargeSession.LaterToday);
                break;
            case ChargeSession.CanBeStarted:
                SessionState = nameof(ChargeSession.CanBeStarted);
                    
                StartTimerToCheckForMissedSession();
                
                break;
            case ChargeSession.Started:
                SessionState = "InProgress";
                _timeStarted = DateTime.Now;
                
                ChargingDateTimeText = 
                    $"Session ends at {SelectedChargeBooking.AppointmentEndDateTime:HH:mm}";
                break;
            case ChargeSession.Finished:
                SessionState = nameof(ChargeSession.Finished);
                
                // Whole minutes since _timeStarted with N0 rounding. For example, 47.6 minutes
                // shows as "48 Minutes".
                ChargeDuration = $"{((DateTime.Now - (_timeStarted ?? DateTime.Now)).TotalMinutes):N0} Minutes";

                // Requests a data refresh five minutes after finishing. This replaces any other
                // pending timer.
                SetTimer(5 * 60 * 1000, (_, _) => _messenger.Send(new RefreshChargeDataMessage(true)));
                
                break;
            case ChargeSession.Missed:
                SessionState = nameof(ChargeSession.Missed);
                break;
        }
    }

    /// <summary>
    /// Milliseconds until the selected booking starts, never negative, using the injected time
    /// provider unlike the DateTime.Now calls elsewhere.
    /// </summary>
    private double GetIntervalBeforeSessionStart()
    {
        var intervalToSessionStart = SelectedChargeBooking.AppointmentStartDateTime - _dateTimeProvider.GetNow();

        return intervalToSessionStart.TotalMilliseconds > 0
            ? intervalToSessionStart.TotalMilliseconds
            : 0;
    }

    /// <summary>
    /// Arms a one-shot timer (AutoReset false) after cancelling the previous one.
    /// System.Timers.Timer raises Elapsed on a thread-pool thread.
    /// </summary>
    private void SetTimer(double interval, ElapsedEventHandler handler)
    {
        StopTimer();
        
        _sessionTimer = new Timer
        {
            Interval = interval,
            AutoReset = false
        };

        _sessionTimer.Elapsed += handler;

        _sessionTimer.Enabled = true;
    }

    /// <summary>
    /// Null-safe, so it can be called whether or not a timer is pending.
    /// </summary>
    private void StopTimer()
    {
        _sessionTimer?.Close();
        _sessionTimer?.Dispose();
        _sessionTimer = null;
    }
}
