// Missing part of InsuranceDetail (no copy has it): its constructors and state. Callers pass the policy id,
// and Insurance/InsuranceEloanEwithdraw also the policy's e-loan and e-withdraw flags ("Y"/"N"); Refresh reads them.
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Utilitys;
using Xamarin.Forms;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsuranceDetail
    {
        IEventTracker eventTracker;
        bool FlagClick = true;
        bool permisStatus = true;
        int _Id;
        long? _PolicyId;
        string _Flag_Eloan, _Flag_Ewithdraw, _Eloan_verificationId, _Ewithdraw_verificationId;
        PolicyDetailResponse dataInsurance;

        public InsuranceDetail(int policyId) : this(policyId, null, null) { }

        public InsuranceDetail(int policyId, string flagEloan, string flagEwithdraw)
        {
            InitializeComponent();
            eventTracker = DependencyService.Get<IEventTracker>();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsuranceDetail", this, true, false, false);
            _Id = policyId;
            _PolicyId = policyId;
            _Flag_Eloan = flagEloan;
            _Flag_Ewithdraw = flagEwithdraw;
            Refresh();
        }
    }
}
