// The dealer app's Application: its resources (App.xaml) and the tabbed page as its main page.
using CustomerApp.Views;

namespace CustomerApp;

public partial class App
{
    public App()
    {
        InitializeComponent();
        MainPage = Resolver.Resolve<MainTabbedPage>();
    }
}
