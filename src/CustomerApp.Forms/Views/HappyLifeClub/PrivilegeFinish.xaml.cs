// Missing page PrivilegeFinish (PrivilegeCode pushes it once a privilege code is used): says the privilege was received and goes back home.
using System;
using Xamarin.Forms;

namespace CustomerApp.Views.HappyLifeClub
{
    public partial class PrivilegeFinish : ContentPage
    {
        public PrivilegeFinish()
        {
            InitializeComponent();
        }

        async void Done_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync(false);
        }
    }
}
