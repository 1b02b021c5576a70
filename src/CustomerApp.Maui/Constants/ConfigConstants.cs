/*
 * Collects the settings used with remote configuration: how often to fetch, the key string for
 * each setting, and ConfigDefaults, which gives every key a starting value. The private default
 * URLs and banner text reach callers only as values in that table. The settings are feature
 * switches (bools), links and phone numbers (strings) and numeric limits (ints), all held together
 * as object.
 */
using System.Collections.Generic;

namespace CustomerApp.Constants;

/// <summary>
/// Abstract with only static members, so it is used by name and cannot be created directly.
/// ConfigDefaults is a Dictionary&lt;object, object&gt; and boxes each value, so a reader must cast
/// to the stored type. For example, BranchesUpdateFrequency yields int 28, and casting that to
/// string throws InvalidCastException. Its collection initializer calls Add, so a repeated key
/// would throw when the class is first touched.
/// </summary>
public abstract class ConfigConstants
{
	// - This determines how often to check firebase remote config
	public const int FetchInterval = 3600; // - 1 hour (3600)

	// - Default values
	const string AutopartsBannerDefaultText = "View our huge range of car parts and accessories";
	/// <summary>
	/// With no access modifier these are private, so callers can reach them only through
	/// ConfigDefaults.
	/// </summary>
	const string DefaultRewardsUrl = "https://www.selnevo.com/customer-rewards/";
	const string DefaultAutopartsDiscountUrl = "https://www.selnevo.com/customer-rewards/discount?competitionId=1";
	const string DefaultBookServiceUrl = "https://www.selnevo.com/servicing/book/products-required";
	const string DefaultServicePlanTermsUrl = "https://www.selnevo.com/servicing/clark-plan/";
	const string DefaultAutocareTermsUrl = "https://www.selnevo.com/servicing/autocare";
	const string DefaultAftercareTermsUrl = "https://www.selnevo.com/aftercare-car-warranty";
	const string DefaultAppFeedbackUrl = "https://www.selnevo.com/selnevo-app/feedback";

	// - Keys
	public const string BookServiceEnabledKey = "book_service_enabled";
	public const string ValuationsEnabledKey = "valuations_enabled";
	public const string GiftSelectionEnabledKey = "gift_selection_enabled";
	public const string AutopartsBannerTextKey = "autoparts_banner_text";
	public const string BookServiceUrlKey = "book_service_url";
	public const string RewardsUrlKey = "rewards_url";
	public const string AutopartsDiscountUrlKey = "autoparts_discount_url";
	public const string LatestAppVersionKey = "latest_app_version";
	public const string ConfigTestKey = "config_test_value";
	public const string ServicePlanTermsKey = "service_plan_terms";
	public const string AutocareTermsKey = "autocare_terms";
	public const string AftercareTermsKey = "aftercare_terms";
	public const string AppFeedbackBannerEnabledKey = "app_feedback_banner_enabled";
	public const string AppFeedbackUrlKey = "app_feedback_url";
	public const string CustomerServicesNumberKey = "customer_services_number";
	public const string DranoroNumberKey = "dranoro_number";
	public const string AftercareNumberKey = "aftercare_number";
	public const string AutocareNumberKey = "autocare_number";
	/// <summary>
	/// The constant name and the key text differ here (the string adds _limit); the string is the
	/// value that gets stored and looked up in ConfigDefaults.
	/// </summary>
	public const string AutocareClaimKey = "autocare_claim_limit";
	public const string DranoroAtFaultExcessKey = "dranoro_fault_excess";
	public const string ChargeEnabledKey = "charge_enabled";
	/// <summary>
	/// This and the next three constants drop the Key suffix but are keys like the rest; the two
	/// frequencies default to 7 and 28, and the contact email and phone default to empty strings.
	/// </summary>
	public const string ChargeLocationsUpdateFrequency = "charge_locations_update_frequency";
	public const string ChargeLocationContactEmail = "charge_contact_email";
	public const string ChargeLocationContactPhone = "charge_contact_phone";
	public const string BranchesUpdateFrequency = "branches_update_frequency";
	public const string ReviewsEnabledKey = "reviews_enabled";
    public const string MinReviewInteractionsKey = "min_review_interactions";
    /// <summary>
    /// Every key above, 28 in all, has exactly one entry in ConfigDefaults; a key added here
    /// without an entry there has no default.
    /// </summary>
    public const string BetaTestersKey = "beta_testers";

    /// <summary>
    /// Default values for config keys
    /// </summary>
    public static readonly Dictionary<object, object> ConfigDefaults =
		new Dictionary<object, object>()
		{
			// - Beta testers app version
			{ BetaTestersKey, string.Empty },

			// - All of these enable / disable features on specfic pages
			{ BookServiceEnabledKey, true },
			{ ValuationsEnabledKey, true },
			{ GiftSelectionEnabledKey, true},
			{ AppFeedbackBannerEnabledKey, false },

			// - Text and url values
			{ AutopartsBannerTextKey, AutopartsBannerDefaultText },
			{ BookServiceUrlKey, DefaultBookServiceUrl },
			{ RewardsUrlKey, DefaultRewardsUrl },
			{ AutopartsDiscountUrlKey, DefaultAutopartsDiscountUrl },
			{ LatestAppVersionKey, string.Empty },
			{ ConfigTestKey, "Default Value" },
			{ ServicePlanTermsKey, DefaultServicePlanTermsUrl },
			{ AutocareTermsKey, DefaultAutocareTermsUrl },
			{ AftercareTermsKey, DefaultAftercareTermsUrl },
			{ AppFeedbackUrlKey, DefaultAppFeedbackUrl },
			{ CustomerServicesNumberKey, string.Empty },
			{ DranoroNumberKey, string.Empty},
			{ AftercareNumberKey, string.Empty},
			{ AutocareNumberKey, string.Empty},
			{ ChargeEnabledKey, false },
			{ ChargeLocationsUpdateFrequency, 7 },
			{ ChargeLocationContactEmail, string.Empty },
			{ ChargeLocationContactPhone, string.Empty},
			{ BranchesUpdateFrequency, 28 },
			{ ReviewsEnabledKey, false },
			{ MinReviewInteractionsKey, 3 },
			{ DranoroAtFaultExcessKey, 50 },
			{ AutocareClaimKey, 6000 }
		};
}
