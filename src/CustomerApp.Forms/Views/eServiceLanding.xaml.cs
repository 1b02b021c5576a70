// Missing page: the e-Service web pages (policy services, covid-19 claims) that the login router opens.
using CustomerApp.Controller;
using Xamarin.Forms;

namespace CustomerApp.Views
{
    public partial class eServiceLanding : ContentPage
    {
        public eServiceLanding(string url)
        {
            InitializeComponent();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "eServiceLanding", this);
            WebViewService.Source = url;
        }
    }
}
