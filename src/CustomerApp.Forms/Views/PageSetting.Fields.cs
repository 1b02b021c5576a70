// The controls that PageSetting's hand-written InitializeComponent (PageSetting.xaml.g.cs) builds; the page has no .xaml.
using CustomerApp.Controls;
using CustomerApp.Model;
using Xamarin.Forms;

namespace CustomerApp.Views
{
    public partial class PageSetting
    {
        MainMenuModel TabMenuModel;
        StackLayout hasLog, notHasLog, BtnCreateNewPin, stStk, stStkBio;
        Grid gridMain;
        ColumnDefinition imageSize;
        Image imgProfile;
        Label lbNameUser, lbVersion1, lbVersion2;
        GridRadius LogOutClick1, LogOutClick2;
    }
}
