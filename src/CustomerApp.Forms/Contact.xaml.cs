/*
 * Builds a page from compiled XAML, keeps its content within the iOS safe area, and has
 * MainControl set up its tab menu.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Contact : ContentPage
    { 
        public Contact()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // The current TabMenuModel goes in and MainControl's return value replaces it.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "CustomerProfile", this, true,false, true);
        }
    }
}
