/*
 * A popup page whose close tap animates the topmost popup off the popup stack.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupEwithdrawCondition : PopupPage
    {
        /// <summary>
        /// Stays false while PopAsync is awaited, so taps during the close animation are ignored
        /// instead of popping a second popup.
        /// </summary>
        bool tapped = true;
        public PopupEwithdrawCondition()
        {
            InitializeComponent();
        }
        async void Closed_Tapped(object sender, EventArgs e)
        {
            if (tapped)
            {
                tapped = false;
                await PopupNavigation.Instance.PopAsync(true);
                tapped = true;
            }
        }

    }
}
