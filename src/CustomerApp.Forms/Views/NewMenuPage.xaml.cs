// Missing page: the "other menus" tab of the main menu; each row goes through the login router.
using System;
using CustomerApp.Controller;
using CustomerApp.PublicClass;
using Xamarin.Forms;

namespace CustomerApp.Views
{
    public partial class NewMenuPage : ContentPage
    {
        public NewMenuPage()
        {
            InitializeComponent();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "NewMenuPage", this);
        }

        async void Menu_Clicked(object sender, EventArgs e) =>
            await new FunctionLogin().ShowNavigationLoginAsync(Navigation, (string)((Button)sender).CommandParameter);
    }
}
