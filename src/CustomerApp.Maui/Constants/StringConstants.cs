/*
 * Collects the app's user-facing text in one place: validation errors, dialog and page titles,
 * button captions, error messages and snackbar confirmations, plus a locale code and two logging
 * field names. All of it is const string except NotificationsBenefits, a static readonly array of
 * three lines exposed as IEnumerable<string>. Const values are copied into the code that uses them
 * at compile time, so a change takes effect only after that code is rebuilt.
 */
using System.Collections.Generic;

namespace CustomerApp.Constants;

/// <summary>
/// Static, so it holds members only and cannot be created. Blocks sit under comment headings, and
/// some headings occur twice (Notification settings, Confirm service details), so related text can
/// be in two places.
/// </summary>
public static class StringConstants
{
	// Validation
	public const string EmailInvalidError = "Please enter a valid email address";
	public const string EmailEmptyError = "Please enter your email";
	public const string NewRegEmptyError = "Please enter the new registration";
	/// <summary>
	/// Worded for a registration that is not new, as distinct from NewRegEmptyError, which asks for
	/// one to be entered at all.
	/// </summary>
	public const string SameRegError = "Please enter a new registration number";
	public const string PasswordEmptyError = "Please enter your password";
	public const string NameEmptyError = "Please enter your name";
	public const string RegistrationEmptyError = "Please enter your registration";
	public const string RegistrationValidError = "Please enter a valid registration number";
	public const string IssueEmptyError = "Please select an issue";
	public const string ReasonEmptyError = "Please select a reason";
	public const string MoreDetailsError = "Please enter more details";
	public const string MileageEntryError = "Please enter your mileage";
	/// <summary>
	/// Ends at "than" with no value and no full stop, so on its own it reads as an unfinished
	/// sentence; the next message, ending at "to", is the same.
	/// </summary>
	public const string MileageTooLowError = "Mileage must be greater than";
	public const string MileageNotEqualError = "Mileage must be greater than or equal to";
	public const string MileageRequiredError = "Please specify your car's current mileage";
	/// <summary>
	/// The 150,000 figure is literal text inside the message, not a numeric constant, so editing it
	/// changes only what is displayed.
	/// </summary>
	public const string MileageLimitError = "If your mileage is greater than 150,000, please contact support";
	/// <summary>
	/// The only message in this validation block that ends with a full stop.
	/// </summary>
	public const string DateInFutureError = "Date cannot be in the future.";
	public const string DateEmptyError = "Please select a date";
	public const string AddAServiceEntryError = "Please enter your mileage at time of service";
	/// <summary>
	/// This message and the next compare against the previous service record, one by date and one
	/// by mileage.
	/// </summary>
	public const string AddAServiceDateError = "Date of service cannot be earlier than previous service date";
	public const string AddServiceMileageError = "Service mileage cannot be less than the previous service mileage";
	/// <summary>
	/// These three charging prompts lack the Error suffix used by the rest of this block, but they
	/// are validation messages too.
	/// </summary>
	public const string SelectChargingVehicle = "Please select a charging vehicle";
	public const string SelectChargingLocation = "Please select a charging location";
	public const string SelectChargingDateAndTime = "Please select a date and time";
	public const string GiftNotSelectedError = "Please choose a free gift";

	// Gift selection
	public const string GiftPageTitle = "Claim your free gift";
	public const string GiftSelectionSentTitle = "It's in the bag!";
	/// <summary>
	/// Starts in lower case with no subject, so it reads as the tail of a sentence rather than a
	/// whole one.
	/// </summary>
	public const string GiftSelectionSentEndMessage = "will be available on collection of your new car.";

	// Notification settings
	public const string NotificationSettingsPopupErrorMessage = "Could not update reminder settings";
	public const string NotificationSettingsPopupRetrieveErrorMessage = "Could not retrieve reminder settings";
	public const string NotificationSettingsPopupErrorTitle = "Error";

	// Logout
	public const string LogoutDialogTitle = "Sign out of SelneVo";
	public const string LogoutDialogMessage = "Are you sure you want to sign out of the SelneVo app?";

	// Location
	public const string LocationErrorTitle = "We can't get your location";
	public const string LocationErrorMessage = "Please enable location services from your device settings.";

	// Scanning
	public const string ScanRegPermissionError = "Please allow both Camera and Write Storage permissions in the App settings menu";
	/// <summary>
	/// Scan failures are split between the ScanReg messages here and the Scan…Title constants a few
	/// lines below.
	/// </summary>
	public const string ScanRegUnknownError = "Sorry, an unkown error occured";
	public const string ScanRegGenericNotFound = "Sorry, we couldn't find any vehicle details from the photo supplied";
	public const string ScanNotFoundTitle = "No registration found in photo";
	public const string ScanCameraPermissionTitle = "Please enable camera access";
	public const string ScanUnknownErrorTitle = "Something went wrong";
	/// <summary>
	/// Named as a title but holds a full instruction sentence.
	/// </summary>
	public const string StartScanPopupTitle = "Please keep your device in portrait mode as you scan the vehicle's registration.";
	public const string StartScanButtonText = "Start scanning";

	// Confirm service details
	public const string AftercareGenericHeading = "About Aftercare Warranty";
	/// <summary>
	/// Each cover type has two texts: an "About your …" header and a generic "About …" heading,
	/// named …Header and …GenericHeading. The protect-plan pair instead uses short names without
	/// "About".
	/// </summary>
	public const string AftercareWarrantyHeader = "About your Aftercare warranty";
	public const string AutocarePurchasedHeader = "About your Autocare warranty";
	public const string ServicePlanPurchasedHeader = "About your Service & MOT plan";
	public const string ProtectPlanPurchasedHeader = "My Protect";
	public const string AutocareGenericHeading = "About Autocare Warranty";
	public const string ServicePlanGenericHeading = "About Service & MOT plan";
	public const string ProtectPlanGenericHeading = "SelneVo Protect";

	// - Update banner
	public const string AppUpdateTitle = "Update available";
	public const string AppUpdateDescription = "Keep your app running smoothly with our latest update.";
	public const string AppUpdateIgnoreButton = "Maybe later";
	public const string AppUpdateLinkButton = "Update now";

	// - UI
	public const string GoBackPromptTitle = "Are you sure?";
	public const string GoBackPromptMessage = "All details entered up to this point will be lost, are you sure you want to exit?";

	// Charging
	public const string ChargingStoppedTitle = "Charging stopped";
	public const string ChargingStoppedMessage = "Your charging session was ended unexpectedly.";
	/// <summary>
	/// These three button captions sit under the Charging heading but are general-purpose words.
	/// </summary>
	public const string OkText = "OK";
	public const string CancelText = "Cancel";
	public const string ConfirmText = "Confirm";

	public const string ConnectionErrorTitle = "Your device is offline";
	public const string ConnectionErrorSubtitle = "Check your internet connection";

	// Support form / Account deletion
	public const string SupportFormMessageSent = "Your support enquiry has been successfully submitted";
	public const string SupportFormMessageNotSent = "Your support request could not be submitted at this time, please try again later";
	public const string SupportFormSubmitButton = "Submit";
	public const string AccountDeletionFormMessageSent = "Your account deletion request has been successfully submitted";
	public const string AccountDeletionFormMessageNotSent = "Your account deletion request could not be sumitted at this time, please try again later";

	/// <summary>
	/// Written with an underscore, whereas .NET culture names use a hyphen, as in en-GB, so this
	/// string is not the same as a CultureInfo name.
	/// </summary>
	public const string UKLocale = "en_GB";

	// Reset password
	public const string ResetPasswordErrorMessage = "Sorry, we were unable to reset your password";

	// Update mileage
	public const string UpdateMileageTitle = "Update mileage";
	/// <summary>
	/// The error messages in this and the following blocks share one pattern: "Sorry, we could not
	/// … at this time, please try again later."
	/// </summary>
	public const string UpdateMileageErrorMessage = "Sorry, we could not update your mileage at this time, please try again later.";

	//Finance Complete
	public const string FinanceCompleteTitle = "Settle finance";
	public const string FinanceCompleteErrorMessage = "Sorry, we could not update your finance details at this time, please try again later.";

	// Book a service
	public const string BookAServiceTitle = "Book A Service";
	public const string AddAServiceTitle = "Add a service";
	public const string AddAServiceHeading = "Add a new service";
	/// <summary>
	/// Uses a curly apostrophe (’) rather than a straight one, as several other texts here do.
	/// </summary>
	public const string AddAServiceDesc = "Tell us about your recent service and we’ll add it to your service history.";
	public const string AddAServiceErrorMessage = "Sorry, we could not update your service record at this time, please try again later.";

	// Confirm service details
	public const string ConfirmServiceTitle = "Your service details";
	public const string ConfirmServiceHeading = "Confirm your details";
	public const string ConfirmServiceDesc = "Tell us about your recent service to ensure your records are up-to-date.";

	// Registration
	public const string UpdateRegistrationTitle = "Update registration";
	public const string UpdateRegistrationErrorMessage = "Sorry, we could not update your registration at this time, please try again later.";

	// Notification settings
	public const string LogNotificationSettingsPushEnabled = "PushEnabled";
	/// <summary>
	/// Unlike the rest, these are short identifier-style names with a Log prefix rather than
	/// sentences.
	/// </summary>
	public const string LogNotificationSettingsFrequency = "Frequency";

	// Change password
	public const string ChangePasswordTitle = "Change password";
	public const string PasswordResetPopupLoggedIn = "You’ll receive an email to reset your password.";
	/// <summary>
	/// Worded conditionally, so it reads the same whether or not the entered address has an
	/// account, unlike the logged-in text above it.
	/// </summary>
	public const string PasswordResetPopupLoggedOut = "If there is an account registered to the address entered, you’ll receive an email to reset your password.";
	public const string PasswordResetPopupTitle = "Request sent";

	// Valuations
	public const string SetReminder = "Set reminder";
	public const string RemindMe = "Remind me";
	public const string GetValuationTitle = "Get a valuation";
	public const string GetValuationLabel = "Get your valuation";
	/// <summary>
	/// Pairs with GetValuationLabel: the same words in progressive form.
	/// </summary>
	public const string GettingValuationLabel = "Getting your valuation";
	public const string YourValuationTitle = "Your valuation";
	public const string SearchCarsLabel = "Find your next car";
	public const string ValuationsErrorTitle = "Unable to get valuation";
	public const string ValuationsErrorLabel = "There was a problem getting a valuation. Please try again later.";

	// Manage vehicles
	public const string RegistrationDoesNotMatch = "Registration does not match";
	public const string ConfirmRegistration = "Please confirm vehicle registration";
	public const string RemoveVehicle = "Remove vehicle";
	public const string ErrorRemovingVehicle = "Error removing vehicle";
	public const string ErrorRemovingVehicleMessage = "There was a problem with removing the vehicle. Please try again later.";
	public const string ErrorSettingDate = "Unable to set date";
	public const string ErrorSettingDateMessage = "Unable to set reminder at this time, please try again later.";
	/// <summary>
	/// These gift error texts sit in the vehicles block, away from the Gift selection block above.
	/// </summary>
	public const string ErrorSelectingGift = "Something went wrong";
	public const string ErrorSelectingGiftMessage = "We were unable to confirm your gift selection, please try again.";

	// Advertising reminders
	public const string ConfirmDelete = "Are you sure you want to delete this reminder?";
	public const string DeleteReminder = "Delete reminder";

	// Feedback
	public const string FeedbackSubmitted = "Feedback submitted";
	public const string FeedbackNotSent = "Your feedback could not be submitted at this time, please try again later";

	// Charging earlier than 30 minutes
	public const string CannotEditChargeBookingTitle = "This booking can no longer be edited";
	/// <summary>
	/// The 30-minute figure is literal text that matches the heading above; no number here controls
	/// when editing stops.
	/// </summary>
	public const string CannotEditChargeBookingMessage = "As this session starts within the next 30 minutes it can no longer be edited.";

	// Charge reason
	public const string ForgotSession = "I forgot about this session";
	/// <summary>
	/// The last of these four options pairs by name with SomethingElseSelectedErrorMessage.
	/// </summary>
	public const string UnableToStart = "I wasn’t able to start the charging session";
	public const string UnavailableCharger = "The charger wasn’t available when I arrived";
	public const string SomethingElse = "Something else";
	public const string SomethingElseSelectedErrorMessage = "Please tell us more about what happened";

	// Successful Charge Session
	public const string ChargeSessionCompleteTitle = "Session complete";
	/// <summary>
	/// The \n escape starts a new line, and the space after it becomes leading indentation on the
	/// second line.
	/// </summary>
	public const string ChargeSessionCompleteMessage = "Your session has now finished.\n Thank you for using SelneVo Charge!";

	// End Public Charge Session
	public const string EndChargeSessionTitle = "Are you sure you want to end your charging session?";
	public const string EndChargeSessionConfirm = "Yes, end charging session";
	public const string EndChargeSessionError = "An error occured, please contact our support team";

	// Book Charge Session
	public const string BookChargeSession = "Prebook a charging session";

	/// <summary>
	/// Same text as GoBackPromptTitle, but the two are separate constants, so editing one leaves
	/// the other unchanged.
	/// </summary>
	public const string AreYouSure = "Are you sure?";
	public const string ChargeBookingLoseProgress = "You will lose your progress and have to start your booking again.";

	public const string DoYouWantToExit = "Do you want to exit?";
	public const string LoseProgressMessage = "You have unsaved changes that will be lost.";
	public const string Yes = "Yes";

	public const string CancelBooking = "Cancel booking";
	public const string NoGoBack = "No, go back";

	public const string GoBack = "Go back";

	// Notifications page
	public static readonly IEnumerable<string> NotificationsBenefits = new string[]{"MOT & servicing reminders", "Road Tax & Insurance reminders", "SelneVo Reward prize notifications" };

	/// <summary>
	/// The snackbar texts that follow are short past-tense confirmations.
	/// </summary>
	public const string RegistrationSnackbarMessage = "Registration updated";
	public const string MileageSnackbarMessage = "Mileage updated";
	public const string AllNotificationsSnackbarMessage = "All notifications cleared";
	public const string ServiceAddedSnackbarMessage = "Service added to history";
	public const string RoadTaxAddedSnackbarMessage = "Road tax reminder added";
	public const string RoadTaxUpdatedSnackbarMessage = "Road tax reminder updated";
	public const string RoadTaxDeletedSnackbarMessage = "Road tax reminder deleted";
	public const string InsuranceReminderAddedSnackbarMessage = "Insurance reminder added";
	public const string InsuranceReminderUpdatedSnackbarMessage = "Insurance reminder updated";
	public const string InsuranceReminderDeletedSnackbarMessage = "Insurance reminder deleted";
	/// <summary>
	/// Same text as AllNotificationsSnackbarMessage; they are separate constants, so both must be
	/// edited to keep them in step.
	/// </summary>
	public const string ClearAllNotificationsSnackbarMessage = "All notifications cleared";
	public const string NoLongerAssociatedSnackbarMessage = "This vehicle is no longer associated with this account";
}
