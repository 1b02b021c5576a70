/*
 * Shows a popup whose close control, when tapped, dismisses every open popup, using a flag to
 * ignore repeat taps while that dismissal is awaited.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuaranteeForFamilyPopup2 : PopupPage
    {
        private bool FlagClick = true;
        public GuaranteeForFamilyPopup2()
        {
            InitializeComponent();
            btnClose.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        // Cleared before awaiting, so taps arriving while popups are still closing
                        // do nothing.
                        FlagClick = false;
                        await Navigation.PopAllPopupAsync();
                        // Restored only after PopAllPopupAsync completes.
                        FlagClick = true;
                    }
                }),
            });

        }

    }
}
