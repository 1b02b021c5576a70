// Missing part of FundAllocationRTU (no copy has it): its constructor and state. Callers pass the payment choice, the
// payment rows, the policy id and the unit-linked flags; the pieces read them as dataS, bankDataS, _policy_id, UlFlg.
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Controller;
using CustomerApp.Model;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRTU
    {
        PaymentOptionModel dataS;
        List<V_PAYMENT_PARAM> bankDataS;
        int _policy_id;
        UL_Premium_FLG UlFlg;
        List<UL_Fund_Change> RTU_Fund;
        FundDataModel[] fundData;
        FundDataModel fundData_1, fundData_2, fundData_3;
        List<FundList_GetWeb> TempFund;
        string ShowMapper;
        (int status, bool PI_CORPORATE) SendFlag;
        double TotalPropo;
        bool VulnerabilityFlg, FlagRefresh, FlagRefreshSelect, isLoading;

        public FundAllocationRTU(PaymentOptionModel data, List<V_PAYMENT_PARAM> lstVpay, int policyId, UL_Premium_FLG ulFlg)
        {
            InitializeComponent();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "FundAllocationRTU", this, true, false, false);
            dataS = data;
            bankDataS = lstVpay;
            _policy_id = policyId;
            UlFlg = ulFlg;
            RTU_Fund = ulFlg.RTU_Fund != null ? ulFlg.RTU_Fund.ToList() : new List<UL_Fund_Change>();
            NextButton.Clicked += (s, e) => NextButton_Clicked();
            RegularButton.Clicked += (s, e) => RegularButton_Clicked();
            Responsive();
            Init_FundAllocationRTU(policyId);
        }
    }
}
