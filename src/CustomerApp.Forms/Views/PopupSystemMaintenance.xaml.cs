/*
 * Maintenance notice popup filled from a ResultApplicationMaintenance. When lockSystem is true,
 * the close button is hidden and back and background taps are both ignored, so the user has no way
 * to dismiss it.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    public partial class PopupSystemMaintenance : PopupPage
    {
        public PopupSystemMaintenance(CustomerApp.Model.ResultApplicationMaintenance data)
        {
            InitializeComponent();

            LabelMessage.Text = data.message_th;

            if (data.lockSystem)
            {
                // The extra top margin applies only in the locked case, which is also the case
                // where ButtonClose is hidden.
                LabelTitle.Margin = new Xamarin.Forms.Thickness(20, 20, 20, 0);
            }

            ButtonClose.IsVisible = !data.lockSystem;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so the popup stays open.
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void ButtonClose_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }
    }
}
