// Missing part of BenefitItem (no copy has it): its constructors and state. The router opens it empty (OnAppearing loads
// the customer's coverage); InsuranceDetail hands it the coverage of one policy.
using CustomerApp.Controller;
using CustomerApp.Model.ElteRio;
using CustomerApp.Utilitys;
using Xamarin.Forms;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    public partial class BenefitItem
    {
        IEventTracker eventTracker;
        bool FlagClick = true, permisStatus = true, Status_First;
        bool FlagClick_R1AC = true, FlagClick_R2AC = true, FlagClick_R3AC = true, FlagClick_R4AC = true, FlagClick_R5AC = true, FlagClick_R6AC = true;
        PolicyHealthCoverageGroup dataPolicyBenefit;
        PolicyHealthCoverageDetail LIFE_GROUP_DATA, IPD_GROUP_DATA, DAILY_HOSPITAL_CASH_GROUP_DATA, TPD_GROUP_DATA, CI_GROUP_DATA, PENSION_GROUP_DATA;
        PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA;

        public BenefitItem()
        {
            InitializeComponent();
            eventTracker = DependencyService.Get<IEventTracker>();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "BenefitItem", this, true, false, false);
        }

        public BenefitItem(PolicyHealthCoverageGroup planList) : this()
        {
            if (planList != null)
            {
                dataPolicyBenefit = planList;
                LIFE_GROUP_DATA = planList.LIFE_GROUP;
                IPD_GROUP_DATA = planList.IPD_GROUP;
                DAILY_HOSPITAL_CASH_GROUP_DATA = planList.DAILY_HOSPITAL_CASH_GROUP;
                TPD_GROUP_DATA = planList.TPD_GROUP;
                CI_GROUP_DATA = planList.CI_GROUP;
                PENSION_GROUP_DATA = planList.PENSION_GROUP;
            }
        }
    }
}
