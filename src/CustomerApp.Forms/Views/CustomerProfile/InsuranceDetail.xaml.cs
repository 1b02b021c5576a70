/*
 * Handles the taps on an insurance policy detail page: phoning the company or the agent, emailing
 * the agent, showing a payment notice, and opening the benefit, electronic document and payment
 * pages. Calls go through a platform IDialer from DependencyService, gated by the shared
 * permisStatus field, which only Android refreshes. FlagClick is shared across handlers so one
 * guarded action blocks the others until it finishes. Analytics events go through eventTracker,
 * tagged with the plan name from LB_PlanName.
 */
using Acr.UserDialogs;
using CustomerApp.Model.ElteRio;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Plugin.Permissions.Abstractions;
using RestSharp;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;

// ----------------------------
// Namespace
// ----------------------------
namespace CustomerApp.Views.CustomerProfile
{
    // ----------------------------
    // คลาส InsuranceDetail
    // หน้าแสดงรายละเอียดข้อเสนอกรมธรรม์
    // ----------------------------
    public partial class InsuranceDetail : ContentPage
    {
        // ----------------------------
        // function = method ติดต่อบริษัท
        // ----------------------------
        async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            // The result is checked for null or whitespace, so an empty translation skips the
            // permission check and the call entirely.
            string tel = PhonewordTranslator.ToNumber("020000000");
            if (!string.IsNullOrWhiteSpace(tel))
            {
                ////ตรวจสอบ OS เพื่อขอสิทธิ์ก่อนบน Android
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Only Android re-asks for phone permission; on other platforms the call
                    // proceeds on whatever value permisStatus already holds.
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }

                ////ตรวจสอบ DI
                if (permisStatus)
                {
                    ////นำหมายเลขโทรศัพท์ไปโทรออก
                    IDialer dialer = DependencyService.Get<IDialer>();
                    // DependencyService.Get returns null when no platform implementation is
                    // registered, so the tap then does nothing.
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }

        // ----------------------------
        // function = method เบอร์ที่ติดต่อ
        // ----------------------------
        async void BtnAgentPhonecall_Clicked(object sender, EventArgs e)
        {

            // Uses the agent number currently shown in the AgentPhone label rather than a fixed
            // number.
            string tel = PhonewordTranslator.ToNumber(AgentPhone.Text);
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }
                ////ตรวจสอบ DI
                if (permisStatus)
                {
                    ////นำหมายเลขโทรศัพท์ไปโทรออก
                    IDialer dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
            //กดปุ่มเบอร์ติดต่อตัวแทน
            eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-contract_agent-telephone", null, LB_PlanName.Text ?? ""));

        }

        // ----------------------------
        // function = method สั่งชำระเบี้ยประกันภัย
        // ----------------------------
        async void BtnPayment_Clicked(object sender, EventArgs e)
        {
            // FlagClick is cleared while the alert is awaited, so repeated taps on this or any
            // other guarded button are ignored until the user dismisses it.
            if (FlagClick)
            {
                //Flag ป้องกันการกดซ้ำ
                FlagClick = false;
                await DisplayAlert("แจ้งเตือน", "หากต้องการชำระเบี้ยประกันภัย\nสอบถามข้อมูล CALL CENTER\nโทร. 02-000-0000", "ตกลง");
                //กดปุ่มชำระ = กดปุ่มชำระเบี้ยในแต่ละสัญญา
                eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail_tab-ชำระเงิน", null, LB_PlanName.Text ?? ""));

                // Restored only after the alert closes and the event is sent.
                FlagClick = true;
            }
        }

        // ----------------------------
        // function = method ติดต่อตัวแทน email
        // ----------------------------
        async void BtnAgentSendEmail_Clicked(object sender, EventArgs e)
        {

            // The same FlagClick guard is used, but because opening the URI is not awaited, the
            // flag is set back almost at once.
            if (FlagClick)
            {
                //Flag ป้องกันการกดซ้ำ
                FlagClick = false;

                string address = AgentEmail.Text;
                // The mailto URI is built straight from the label text, and the email event below
                // is sent whether or not the guard allowed this step.
                Device.OpenUri(new Uri("mailto:" + address));

                FlagClick = true;
            }
            //กดปุ่มติดต่อตัวแทน email
            eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-contract_agent-email", null, LB_PlanName.Text ?? ""));

        }

        // ----------------------------
        // function = method เปิดหน้าสิทธิประโยชน์
        // ----------------------------
        async void ButtonPolicyBenefit_Clicked(object sender, EventArgs e)
        {
            try
            {
                ////แสดง Loading Animation
                await PopupExtension.ShowLoading();

                // Convert.ToInt64 throws on a non-numeric _Id; that error and any API error land
                // in the catch block, and the finally block hides the loading popup on both paths.
                PolicyHealthCoverageGroup planList = await publicClassApi.GetDataPolicyBenefitCoverageByPolicy(Convert.ToInt64(_Id));

                // The fetched coverage group is handed to the benefit page, which is pushed only
                // if the fetch succeeded.
                await Navigation.PushAsync(new Benefit.BenefitItem(planList));

            }
            catch (Exception inEx)
            {
                await DisplayAlert("แจ้งเตือน", inEx.Message, "OK");
            }
            finally
            {
                ////ซ่อน Loading Animation
                await PopupExtension.HideLoading();
            }
        }

        // ----------------------------
        // function = method เปิดหน้าเอกสารอิเล็กทรอนิกส์
        // ----------------------------
        async void ButtonElectronicDocument_Clicked(object sender, EventArgs e)
        {

            try
            {
                FunctionLogin function = new FunctionLogin();
                // Passes this page's Navigation so the login flow can push onto the same stack,
                // with "DocElc" naming the target.
                await function.ShowNavigationLoginAsync(Navigation, "DocElc");
            }
            catch (Exception inEx)
            {
                await DisplayAlert("แจ้งเตือน", inEx.Message, "OK");
            }
        }

        // ----------------------------
        // function = method เลือก การชำระเบี้ย
        // ----------------------------
        async void PayMentSelect_Clicked()
        {

            if (FlagClick)
            {
                //Flag ป้องกันการกดซ้ำ
                FlagClick = false;

                // Pushed without animation; the flag stays cleared until the push completes.
                await Navigation.PushAsync(new InsurancePayment(_Id), false);

                FlagClick = true;
            }
        }

        private async void checkClosePopup()
        {
        }

        // ----------------------------
        // function = method แสดงคำอธิบาย จำนวนปีของสัญญาที่ชำระเบี้ยนานที่สุด
        // ----------------------------
        private async void PayTerm_InformationTapped(object sender, EventArgs e)
        {
            // Explains that the pay term shown is the longest premium-paying contract, counted in
            // years from the policy's coverage start date.
            await DisplayAlert("Information", "แสดงผลจาก จำนวนปีของสัญญาที่ชำระเบี้ยนานที่สุด โดยนับจากวันเริ่มคุ้มครองของกรมธรรม์", "Ok");
        }

        // ----------------------------
        // function = method แสดงคำอธิบาย ปีงวด
        // ----------------------------
        private async void YearLot_InformationTapped(object sender, EventArgs e)
        {
            await DisplayAlert("Information", "ปีงวดของกรมธรรม์", "Ok");
        }
    }
}
