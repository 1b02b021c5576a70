/*
 * Opens the detail page for the tapped benefit's policy and pension group, then logs an analytics
 * event, using a flag so repeat taps are ignored while this runs.
 */
using System;
using Xamarin.Forms;

using CustomerApp.Model;
using CustomerApp.Utilitys;

namespace CustomerApp.Views.CustomerProfile.Benefit
{	
	public partial class BenefitItem : ContentPage
	{
        private async void childView_Tapped(object sender, EventArgs e)
        {
            if (FlagClick == true)
            {
                // Cleared before the await so taps that arrive during navigation skip the block.
                FlagClick = false;
                await Navigation.PushAsync(new BenefitItemDetail(POLICY_LIST_DATA.POLICY_ID, PENSION_GROUP_DATA.POLICY_DETAIL_METHOD, PENSION_GROUP_DATA.COV_GROUP, POLICY_LIST_DATA.POLICY_NO,POLICY_LIST_DATA.TITLE), false);
                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันบำนาญ", "", POLICY_LIST_DATA.TITLE ?? "", null, null, null, null, null));
                // Set back only after the push and the event call have both returned.
                FlagClick = true;
            }
        }
    }


}
