// Missing part of FundAllocationSummary (no copy has it): its constructor and state. Callers pass the payment choice,
// the payment rows, the policy id and the unit-linked flags with the chosen funds; Refresh shows the funds, and Next goes on
// to the payment methods with them, as InsurancePayment does where no new allocation is asked.
using System.Collections.Generic;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Views.CustomerProfile.Payment;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationSummary
    {
        UL_Premium_FLG UlFlg;
        bool FlagClick = true;
        string FifFlg, FifText, RiskFlg, RiskText;

        public FundAllocationSummary(PaymentOptionModel data, List<V_PAYMENT_PARAM> lstVpay, int policyId, UL_Premium_FLG ulFlg)
        {
            InitializeComponent();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "FundAllocationSummary", this, true, false, false);
            UlFlg = ulFlg;
            NextButton.Clicked += async (s, e) => await Navigation.PushAsync(new SelectPayment(data, lstVpay, policyId, 1, LbTitle.Text, UlFlg), false);
            Responsive();
            Refresh(policyId, ulFlg);
        }
    }
}
