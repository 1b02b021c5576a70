/*
 * Lists fourteen click_from_ tracking values with no explicit numbers, so they take 0 to 13 in
 * declaration order, and inserting a member renumbers every member after it.
 */
namespace CustomerApp.Model
{
	public enum TrackActionValue
	{
		click_from_main_menu,
		click_from_search_hospital,
		click_from_products,
		click_from_happy_life_club,
		click_from_claim,
		click_from_policy_benefits,
		click_from_certificate_payment,
		click_from_e_service,
		click_from_petition,
		click_from_my_profile,
		click_from_contact_us,
		click_from_send_message,
		click_from_helper,
		click_from_notification
	}
}
