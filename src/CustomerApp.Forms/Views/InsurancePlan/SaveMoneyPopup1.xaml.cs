/*
 * A popup page whose close control dismisses every open popup on tap, ignoring repeat taps while a
 * dismissal is still running.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveMoneyPopup1 : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set false during a dismissal so a second tap cannot start another PopAllPopupAsync call.
        /// </summary>
        private bool FlagClick = true;
        public SaveMoneyPopup1()
        {
            // Must run first, since btClose is created from the XAML here.
            InitializeComponent();

            btClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    if(FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PopAllPopupAsync();
                        FlagClick = true;
                    }
                })
            });
        }
    }
}
