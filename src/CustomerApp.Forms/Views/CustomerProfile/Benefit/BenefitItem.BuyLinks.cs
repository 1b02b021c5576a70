/*
 * Handles taps on benefit entries by opening a BenefitItemDetail page for the chosen policy and
 * then logging an analytics event. The five methods share the FlagClick field as a guard. Each one
 * clears the flag before navigating and sets it again afterward, so a second tap that arrives
 * while a push is still awaited is ignored. The methods differ only in the fixed label passed to
 * the event.
 */
using CustomerApp.Model;
using CustomerApp.Model.ElteRio;
using CustomerApp.Utilitys;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using CustomerApp.Controls;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    public partial class BenefitItem : ContentPage
    {
        /// <summary>
        /// The detail page constructor takes its arguments in a different order from this method:
        /// id, method, group, number, then title.
        /// </summary>
        public async Task Click_Go_To_Buy_Life(int POLICY_ID, string POLICY_NO, string TITLE, string POLICY_DETAIL_METHOD, string COV_GROUP)
        {
            if (FlagClick)
            {
                // The flag is cleared before the await, so a repeated tap during the page push
                // fails the check and does nothing.
                FlagClick = false;
                await Navigation.PushAsync(new BenefitItemDetail(POLICY_ID, POLICY_DETAIL_METHOD, COV_GROUP, POLICY_NO, TITLE), false);
                // The event is sent only after PushAsync completes, and a null TITLE is logged as
                // an empty string.
                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันชีวิต", "",TITLE ?? ""));
                // The flag is restored last, so the next tap is accepted only after both the push
                // and the event are done.
                FlagClick = true;
            }
        }
        /// <summary>
        /// Same flow as Click_Go_To_Buy_Life; only the event label differs.
        /// </summary>
        public async Task Click_Go_To_Buy_ipd(int POLICY_ID, string POLICY_NO, string TITLE, string POLICY_DETAIL_METHOD, string COV_GROUP)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new BenefitItemDetail(POLICY_ID, POLICY_DETAIL_METHOD, COV_GROUP, POLICY_NO, TITLE), false);
                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันสุขภาพ", "",TITLE ?? ""));
                FlagClick = true;
            }
        }
        /// <summary>
        /// Same guarded push-then-log sequence with its own label.
        /// </summary>
        public async Task Click_Go_To_Buy_pension(int POLICY_ID, string POLICY_NO, string TITLE, string POLICY_DETAIL_METHOD, string COV_GROUP)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new BenefitItemDetail(POLICY_ID, POLICY_DETAIL_METHOD, COV_GROUP, POLICY_NO, TITLE), false);
                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันชดเชยรายได้", "",TITLE ?? ""));
                FlagClick = true;
            }
        }
        /// <summary>
        /// Identical to the handlers above apart from the event label.
        /// </summary>
        public async Task Click_Go_To_Buy_ci(int POLICY_ID, string POLICY_NO, string TITLE, string POLICY_DETAIL_METHOD, string COV_GROUP)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new BenefitItemDetail(POLICY_ID, POLICY_DETAIL_METHOD, COV_GROUP, POLICY_NO, TITLE), false);
                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันโรคร้ายแรง", "",TITLE ?? ""));
                FlagClick = true;
            }
        }
        /// <summary>
        /// The last handler, which also differs from the others only in the label sent with the
        /// event.
        /// </summary>
        public async Task Click_Go_To_Buy_pa(int POLICY_ID, string POLICY_NO, string TITLE, string POLICY_DETAIL_METHOD, string COV_GROUP)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new BenefitItemDetail(POLICY_ID, POLICY_DETAIL_METHOD, COV_GROUP, POLICY_NO, TITLE), false);
                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันทุพพลภาพถาวรสิ้นเชิง", "",TITLE ?? ""));
                FlagClick = true;
            }
        }
    }
}
