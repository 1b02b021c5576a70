/*
 * Code-behind for a popup page whose close control, when tapped, dismisses every open popup, using
 * a flag to ignore repeat taps while that dismissal runs.
 */
using System;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]

    public partial class educationPopup1 : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Cleared while PopAllPopupAsync is awaited, so a second tap in that window starts no
        /// further dismissal.
        /// </summary>
        bool FlagClick = true;

        public educationPopup1()
        {
            InitializeComponent();


            btnClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;

                        await Navigation.PopAllPopupAsync();

                        // Restored after the await so a later tap is accepted again.
                        FlagClick = true;
                    }
                })
            });
        }
    }
}
