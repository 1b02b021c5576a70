/*
 * Page showing one new-business application: it builds the shared responsive menu with its title
 * and flags, then stores the given application on the menu model that call returns.
 */
using CustomerApp.Controller;
using CustomerApp.Model.PersonalHistoryStatement.TransactionDetail;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.PersonalHistoryStatement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationDetail : ContentPage
    {
        public ApplicationDetail(NewBisApplication dataObject)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Personal History Statement Detail", this, true, false, false);
            // Must come after the line above, which replaces TabMenuModel with a new reference.
            TabMenuModel.dataObject = dataObject;
        }
    }
}
