// Missing part of FundAllocationRP (no copy has it): its constructor and state. Callers pass the payment choice, the
// payment rows, the policy id and the unit-linked flags; the pieces read them as dataS, bankDataS, _policy_id, UlFlg.
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Controller;
using CustomerApp.Model;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRP
    {
        PaymentOptionModel dataS;
        List<V_PAYMENT_PARAM> bankDataS;
        int _policy_id;
        UL_Premium_FLG UlFlg;
        List<UL_Fund_Change> RP_Fund;
        FundDataModel[] fundData;
        bool VulnerabilityFlg, FlagRefresh, FlagRefreshSelect, CheckAnyRecord;
        FundFactSheet_LOG FundFactSheet_LOG;
        FundFactSheetLog_RES FundFundFactSheetLog_RES;
        AFRData new_aFRData_PNL, new_aFRData_FEE;
        string AFRData1_1f, AFRData1_2f, AFRData1_3f, AFRData1_4f, copySaleFund, IL_FundUL;

        public FundAllocationRP(PaymentOptionModel data, List<V_PAYMENT_PARAM> lstVpay, int policyId, UL_Premium_FLG ulFlg)
        {
            InitializeComponent();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "FundAllocationRP", this, true, false, false);
            dataS = data;
            bankDataS = lstVpay;
            _policy_id = policyId;
            UlFlg = ulFlg;
            RP_Fund = ulFlg.RP_Fund != null ? ulFlg.RP_Fund.ToList() : new List<UL_Fund_Change>();
            NextButton.Clicked += (s, e) => NextButton_Clicked();
            Responsive();
            GetfundAllocation(policyId);
        }

        void AddFund_Clicked(object sender, System.EventArgs e) => AddFund();
    }
}
