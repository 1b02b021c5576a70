/*
 * Shows a confirmation popup whose public FlagPass is set to true only when the submit area is
 * tapped, just before the popup pops itself. Tapping the close button or the background pops it
 * with FlagPass left false.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class PaymentPopupCondition : PopupPage
    {
        
        public bool FlagPass { get; set; }

        /// <summary>
        /// Keeps a second tap from starting another pop while the first pop is still being awaited.
        /// </summary>
        bool FlagClick = true;
        bool permisStatus = true;

        public PaymentPopupCondition()
        {
            InitializeComponent();

            FlagPass = false;
            GdSubmitClick.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        FlagPass = true;
                        await Navigation.PopPopupAsync(true);
                        // Re-armed after the pop finishes, so a reused instance can accept a tap
                        // again.
                        FlagClick = true;
                    }
                })
            });
        }

        //Close when Button is clicked
        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false stops the plugin from closing the page on its own, because
            // CloseAllPopup already pops it.
            return false;
        }
        async void CloseAllPopup()
        {
            await Navigation.PopPopupAsync(true);
        }
    }
}
