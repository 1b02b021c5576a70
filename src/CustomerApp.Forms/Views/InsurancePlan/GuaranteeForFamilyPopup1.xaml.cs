/*
 * A popup page whose close control, when tapped, dismisses every open popup; a flag ignores
 * further taps while that dismissal is running.
 */
using System;
using CustomerApp.Controls;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GuaranteeForFamilyPopup1 : Rg.Plugins.Popup.Pages.PopupPage
    {
        private bool FlagClick = true;
        public GuaranteeForFamilyPopup1 ()
		{
			InitializeComponent ();

            btnClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        // Cleared before the await and set again after it, so taps during the
                        // dismissal do nothing.
                        FlagClick = false;
                        await Navigation.PopAllPopupAsync();
                        FlagClick = true;
                    }
                })
            });
        }
	}
}
