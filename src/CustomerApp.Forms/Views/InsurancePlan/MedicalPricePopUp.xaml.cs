/*
 * Shows a room-rate picker in a popup and writes the chosen rate into the PremiumMedical of the
 * premium object passed to the constructor. OnAppearing checks connectivity, then LoadData fills
 * the picker and preselects the current rate. The close and search taps share one click flag, and
 * both dismiss every open popup.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalPricePopUp : Rg.Plugins.Popup.Pages.PopupPage
    {       
        private PREMIUM_VALUE_MODEL Premium;
        private List<RATE_MODEL> RoomData;

        /// <summary>
        /// Each tap handler clears this flag before awaiting the pop and sets it back afterwards,
        /// so taps during the close animation don't start a second pop.
        /// </summary>
        bool FlagClick = true;
        public MedicalPricePopUp(PREMIUM_VALUE_MODEL _premium, List<RATE_MODEL> _roomData)
        {
            InitializeComponent();

            Premium = new PREMIUM_VALUE_MODEL();
            Premium = _premium;

            RoomData = new List<RATE_MODEL>();
            RoomData = _roomData;

            btnClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                 {

                     if (FlagClick)
                     {
                         FlagClick = false;
                         await Navigation.PopAllPopupAsync(true);
                         FlagClick = true;
                     }
                 })

            });

            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // With no picker selection, the cast gives null, and null is stored as the
                        // medical premium.
                        Premium.PremiumMedical = roomprice1.SelectedItem as RATE_MODEL;
                        await Navigation.PopAllPopupAsync(true);
                        FlagClick = true;
                    }
                })
            });

            roomprice1.SelectedIndexChanged += this.roomprice_SelectedIndexChanged;
        }

        private void roomprice_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;
        }

        protected override async void OnAppearing()
        {

            base.OnAppearing();

            // When the check fails, an internet notice popup is pushed and the picker gets no
            // items.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                await LoadData();
            }
        }

        private async Task LoadData()
        {
            try
            {
                // Setting null first makes the next assignment a real property change, so the
                // picker reloads even when the same list instance is assigned again.
                roomprice1.ItemsSource = null;
                roomprice1.ItemsSource = RoomData;

                // A rate that is not in the list gives -1, which leaves the picker with no
                // selection.
                int findex = RoomData.IndexOf(Premium.PremiumMedical);
                roomprice1.SelectedIndex = findex;
            }
            catch (Exception)
            { }
        }

    }
}
