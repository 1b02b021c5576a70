/*
 * Builds a compiled XAML page that keeps its content inside the iOS safe area and gets its tab
 * menu model from the shared main controller.
 */
using CustomerApp.Model;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.LogIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserIsP : ContentPage
    {
        public UserIsP()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            // The current TabMenuModel goes in with this page and its name, and the returned model
            // replaces it.
            this.TabMenuModel = Controller.MainControl.SetResposiveMainMenu(this.TabMenuModel, this.Navigation, "UserIsP", this, true, false, false);
        }
    }
}
