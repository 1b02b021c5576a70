// Missing fields of InsurancePaydayloan: the controls its piece that builds the page in C# assigns and declares nowhere.
using CustomerApp.Model;
using Xamarin.Forms;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsurancePaydayloan
    {
        BoxView Boxview1;
        RowDefinition BtClick;
        Entry Entry1;
        Entry Entry2;
        Image Image1;
        StackLayout LabelDetail;
        StackLayout LabelPayment;
        Label Lb1;
        Label Lb10;
        Label Lb11;
        Label Lb12;
        Label Lb13;
        Label Lb14;
        Label Lb15;
        Label Lb16;
        Label Lb17;
        Label Lb2;
        Label Lb3;
        Label Lb4;
        Label Lb5;
        Label Lb6;
        Label Lb7;
        Label Lb8;
        Label Lb9;
        Label LbLine;
        Label LbPolicyID;
        Grid MainGridPay;
        RowDefinition RowTitle;
        Button SelectBankPay;
        StackLayout StkSelectPay;
        MainMenuModel TabMenuModel;
        Label TitleID;
    }
}
