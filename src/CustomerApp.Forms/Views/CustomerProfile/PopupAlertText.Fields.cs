// The controls that PopupAlertText's hand-written InitializeComponent builds; the page has no .xaml.
using Xamarin.Forms;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class PopupAlertText
    {
        Frame FramePopup;
        StackLayout AlertAccountNameEloan_ipad, AlertAccountNameEloan_phone, AlertAccountNameEwithdraw_ipad, AlertAccountNameEwithdraw_phone, AlertNormal, AlertPrivilege;
        ColumnDefinition Width0, Width1, Width2;
        Label lbDetailAlertAccountName1Ewithdraw_phone, lbDetailAlertAccountName1_phone, lbDetailAlertAccountName2Ewithdraw_phone, lbDetailAlertAccountName2_phone, lbDetailAlertAccountName3Ewithdraw_phone, lbDetailAlertAccountName3_phone, lbDetailAlertAccountName4444Ewithdraw_ipad, lbDetailAlertAccountName4444Ewithdraw_phone, lbDetailAlertAccountName4444_ipad, lbDetailAlertAccountName4444_phone, lbDetailAlertAccountName4Ewithdraw_ipad, lbDetailAlertAccountName4Ewithdraw_phone, lbDetailAlertAccountName4_ipad, lbDetailAlertAccountName4_phone, lbDetailAlertAccountName5Ewithdraw_phone, lbDetailAlertAccountName5_phone, lbDetailAlertAccountName7Ewithdraw_ipad, lbDetailAlertAccountName7Ewithdraw_phone, lbDetailAlertAccountName7_ipad, lbDetailAlertAccountName7_phone, lbDetailAlertAccountName8Ewithdraw_ipad, lbDetailAlertAccountName8Ewithdraw_phone, lbDetailAlertAccountName8_ipad, lbDetailAlertAccountName8_phone, lbDetailAlertNormal1, lbDetailAlertNormal2, lbDetailAlertNormal3, lbDetailAlertPrivilege, lbHeadAlert, lbSubmitAlert;
    }
}
