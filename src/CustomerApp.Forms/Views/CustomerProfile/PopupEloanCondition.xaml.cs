/*
 * Displays a popup page whose close tap pops the top popup off the Rg.Plugins.Popup stack,
 * ignoring further taps while that pop is awaited.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupEloanCondition : Rg.Plugins.Popup.Pages.PopupPage
    {
        bool tapped = true;

        public PopupEloanCondition()
        {
            InitializeComponent();
        }

        async void Closed_Tapped(object sender, EventArgs e)
        {
            // Taps that arrive while the pop is still awaited find the flag false, so only one
            // PopAsync runs at a time.
            if (tapped)
            {
                tapped = false;

                await PopupNavigation.Instance.PopAsync();

                tapped = true;
            }
        }
    }
}
