// Missing part of FundAllocationATU (no copy has it): its constructor and state. Callers pass the payment choice, the
// payment rows, the policy id and the unit-linked flags; the pieces read them as dataS, bankDataS, _policy_id, UlFlg.
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Controller;
using CustomerApp.Model;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationATU
    {
        PaymentOptionModel dataS;
        List<V_PAYMENT_PARAM> bankDataS;
        int _policy_id;
        UL_Premium_FLG UlFlg;
        List<UL_Fund_Change> ATU_Fund, ATU_GetList, GetFund_UL;
        FundDataModel[] fundData;
        bool VulnerabilityFlg, FlagRefresh, FlagRefreshSelect;

        public FundAllocationATU(PaymentOptionModel data, List<V_PAYMENT_PARAM> lstVpay, int policyId, UL_Premium_FLG ulFlg)
        {
            InitializeComponent();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "FundAllocationATU", this, true, false, false);
            dataS = data;
            bankDataS = lstVpay;
            _policy_id = policyId;
            UlFlg = ulFlg;
            ATU_Fund = ulFlg.ATU_Fund != null ? ulFlg.ATU_Fund.ToList() : new List<UL_Fund_Change>();
            NextButton.Clicked += (s, e) => NextButton_Clicked();
            RegularButton.Clicked += (s, e) => RegularButton_Clicked();
            RegularTUButton.Clicked += (s, e) => RegularTUButton_Clicked();
            Responsive();
            POST_UNIT_LINK_FUND_DETAIL(policyId);
        }
    }
}
