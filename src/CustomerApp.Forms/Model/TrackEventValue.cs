/*
 * Lists six tracking event names, numbered from zero in declaration order.
 */
namespace CustomerApp.Model
{
	public enum TrackEventValue
	{
		happy_life_page_view,
		Eloan_Profile,
		Eloan_Policylist,
		Eloan_Policydetail,
		Ewd_Policylist,
		Ewd_Policydetail
	}
}
