/*
 * Shows a popup page whose close control, when tapped, removes all open popups without animation.
 */
using System;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VatPopup : PopupPage
    {
        /// <summary>
        /// True while no close is in progress; the tap handler checks it so taps made during an
        /// earlier close are dropped.
        /// </summary>
        bool FlagClick = true;
        public VatPopup()
        {
            InitializeComponent();

            btClose.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await PopupNavigation.Instance.PopAllAsync(false);
                        FlagClick = true;
                    }
                })
            });
        }
    }
}
