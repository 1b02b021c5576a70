// Missing page: a campaign banner of the home page, opened in a web view.
using CustomerApp.Controller;
using Xamarin.Forms;

namespace CustomerApp.Views
{
    public partial class LandingPageBanner : ContentPage
    {
        public LandingPageBanner(string url)
        {
            InitializeComponent();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "LandingPageBanner", this);
            WebBanner.Source = url;
        }
    }
}
