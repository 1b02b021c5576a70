/*
 * Holds cache lifetimes from one to 365 days and the fixed string key for each kind of cached
 * data, so the code that writes an entry and the code that reads it share one key.
 */
namespace CustomerApp.Constants;

public class CacheConstants
{
	/// <summary>
	/// These are plain static fields, not const or readonly, so any assignment changes the expiry
	/// that all later readers see.
	/// </summary>
	public static TimeSpan OneDayExpiry = TimeSpan.FromDays(1);
	public static TimeSpan SevenDayExpiry = TimeSpan.FromDays(7);
	public static TimeSpan ThirtyDayExpiry = TimeSpan.FromDays(30);
	public static TimeSpan OneYearExpiry = TimeSpan.FromDays(365);

	public const string DashboardDataKey = "DASHBOARD_DATA";
	public const string ChargeBookingDataKey = "CHARGE_BOOKING_DATA";
	public const string MotDataKey = "MOT_DATA";
	public const string NotificationDataKey = "NOTIFICATION_DATA";
	public const string ValuationDataKey = "VALUATION_DATA";
	public const string OptionalUpdateDataKey = "OPTIONAL_UPDATE_DATA";
	public const string BranchesDataKey = "BRANCHES_DATA";
	public const string ChargeLocationsDataKey = "CHARGE_LOCATIONS_DATA";
	public const string ChargePreviousLocationsDataKey = "CHARGE_PREVIOUS_LOCATIONS_DATA";
}
