/*
 * Page showing one claim-history record: it builds the shared responsive menu with its title and
 * flags, then stores the given record on the menu model that call returns.
 */
using CustomerApp.Controller;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.PersonalHistoryStatement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimHistory : ContentPage
    {
        /// <summary>
        /// Fully qualified because, inside this class, plain ClaimHistory would name the page
        /// itself rather than the model type.
        /// </summary>
        public ClaimHistory(global::CustomerApp.Model.PersonalHistoryStatement.TransactionDetail.ClaimHistory dataObject)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Personal History Statement Detail", this, true, false, false);
            TabMenuModel.dataObject = dataObject;
        }
    }
}
