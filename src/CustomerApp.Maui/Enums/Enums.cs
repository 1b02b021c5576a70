// The dealer app's enums that no first-commit file holds, with the values its code names.
using System.ComponentModel;

namespace CustomerApp.Enums;

public enum ApiErrorType { None, Unauthorized, ServerError, UnknownError, Internet, Cancelled }

public enum LoginErrorType { None, UsernamePasswordEmpty, ConnectivityError, IncorrectEmailPassword, AccountLocked, UnexpectedError, RefreshTokenInvalid }

public enum ServiceType { Service, Mot, ServiceAndMot, Valet }

public enum BookingStatus { Booked, Cancelled, Completed }

public enum ServiceStatus { NotDue, DueSoon, OverDue }

public enum MotStatus { Loading, Error, Booked, DueSoon, OverDue, NotDue, LongNotDue }

public enum ReminderType { Default, DueSoon, NotSet, Overdue }

public enum ReminderOption { RoadTax, Insurance }

public enum ReminderEditType { DoNothing, Edit, Delete }

public enum VehicleServiceHistorySource
{
    [Description("Mobile")] Mobile,
    [Description("AfterSales")] AfterSales,
    [Description("BookingPrompt")] BookingPrompt
}

public enum AddServiceType { AddService, ConfirmService }

public enum ProductType
{
    [Description("Aftercare Warranty")] AftercareWarranty,
    [Description("Service Plan")] ServicePlan,
    [Description("Autocare Warranty")] AutocareWarranty,
    [Description("Dranoro Support")] DranoroSupport,
    [Description("Vehicle Shortfall Insurance")] VehicleShortfallInsurance,
    [Description("Protect Car Care")] ProtectCarCare,
    [Description("Tracker")] Tracker,
    [Description("Unknown")] Unknown
}

public enum OrderType { Pending, Purchase }

public enum NotificationSettingType { Mileage, Servicing, MOT, Insurance, Tax, Marketing }

public enum NotificationInterval
{
    [Description("30 days before")] NotificationSettings30Days,
    [Description("60 days before")] NotificationSettings60Days,
    [Description("90 days before")] NotificationSettings90Days,
    [Description("Every 3 months")] NotificationSettings3Months,
    [Description("Monthly")] NotificationSettingsMonthly
}

public enum NotificationIcon { Unknown, Tyre, Spanner, SingleDocument, Mot, CircledTick, Csi, Marketing, PiggyBank, Rewards }

public enum MenuOptionType { Checkbox, Link, NavigationChevron, Spacing, GroupHeader }

public enum MoreMenuOption
{
    [Description("")] NoOption,
    [Description("Visit Autoparts")] VisitAutoparts,
    [Description("Rent a vehicle")] RentAVehicle,
    [Description("App support")] AppSupport,
    [Description("Vehicle assistance")] VehicleAssistance,
    [Description("Branch locator")] BranchLocator,
    [Description("Customer services")] CustomerServices,
    [Description("Change password")] ChangePassword,
    [Description("Notification settings")] NotificationSettings,
    [Description("Privacy settings")] PrivacySettings,
    [Description("Sign out")] SignOut,
    [Description("Vehicle and home insurance")] VehicleHomeInsurance
}

public enum MoreMenuGroupOption
{
    [Description("Get more from SelneVo")] GetMoreFromSelneVo,
    [Description("Help and information")] HelpAndInformation,
    [Description("Get in touch")] GetInTouch,
    [Description("Your account")] YourAccount,
    [Description("Settings")] Settings
}

public enum PrivacyMenuOption
{
    [Description("Share analytics")] ShareAnalytics = 1,
    [Description("View terms of use")] ViewTermsOfUse,
    [Description("View privacy statement")] ViewPrivacyStatement,
    [Description("Request account deletion")] RequestAccountDeletion
}

public enum PrivacyMenuGroupOption { [Description("")] NoOption }

public enum DeveloperMenuOption
{
    [Description("Show sales agreement")] ToggleSalesAgreement = 1,
    [Description("Reset terms and conditions")] ResetTermsConditions,
    [Description("Open 60 day warranty")] Open60DayWarranty,
    [Description("Remote config test")] LaunchRemoteConfigTest,
    [Description("Show dummy valuation")] ToggleDummyValuation,
    [Description("Show valuation promo")] ToggleValuationPromo,
    [Description("Show overdue MOT")] ToggleOverdueMOT,
    [Description("Launch charge info")] LaunchChargeInfo,
    [Description("Book a charge")] BookCharge,
    [Description("Show sudden stop")] ToggleSuddenStopVisible
}

public enum DeveloperMenuGroupOption
{
    [Description("Logged in")] LoggedIn,
    [Description("Logged out")] LoggedOut
}

public enum PopupType { Success, Error, Warning }

public enum SnackbarType { Success, Warning }

public enum ButtonState { Success, Destructive, Neutral }

public enum SupportFormType { Support, MissedChargeFeedback, AccountDeletion }

public enum DateTimeFormat { FullDate, FullMonthDate }

public enum ConfirmService { Ignore, Serviced, NotServiced }

public enum ReviewResponse { Ignore, Positive, Negative }
