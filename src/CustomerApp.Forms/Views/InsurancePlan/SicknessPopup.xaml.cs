/*
 * Lets the user pick a sickness rate from a picker and writes the choice into the premium object
 * the caller passed in. The constructor keeps the caller's premium and rate list and wires the
 * close and save taps. On appearing, the page checks connectivity: if offline it shows an
 * internet-warning popup instead of loading; otherwise it fills the picker and preselects the
 * current rate.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SicknessPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        PREMIUM_VALUE_MODEL Premium;
        List<RATE_MODEL> RateData;
        /// <summary>
        /// Both tap handlers share this flag, so a second tap does nothing while a popup close is
        /// still being awaited.
        /// </summary>
        private bool FlagClick = true;
        public SicknessPopup(PREMIUM_VALUE_MODEL _premium, List<RATE_MODEL> _rateData)
        {
            InitializeComponent();
            Premium = new PREMIUM_VALUE_MODEL();
            Premium = _premium;
            RateData = new List<RATE_MODEL>();
            RateData = _rateData;
            // GestureRecognizers click ปุ่มปิด
            btnClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Rg.Plugins.Popup.Extensions.NavigationExtension.PopAllPopupAsync(this.Navigation);
                        FlagClick = true;
                    }
                })
            });

            // GestureRecognizers click ปุ่มบันทึกค่าที่เลือก
            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // This changes the caller's own object, so the choice is still there after
                        // the popup closes; with nothing selected, the as-cast gives null and
                        // clears PremiumSick.
                        Premium.PremiumSick = price1.SelectedItem as RATE_MODEL;
                        await Rg.Plugins.Popup.Extensions.NavigationExtension.PopAllPopupAsync(this.Navigation);
                        FlagClick = true;
                    }

                })
            });
            price1.SelectedIndexChanged += price1_SelectedIndexChanged;
        }

        void price1_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Xamarin.Forms.Picker)sender;
        }

        // When the page loads
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(this.Navigation, new PopUpInternetPage());
                return;
            }

            await LoadData();
        }
        // โหลดข้อมูล
        async System.Threading.Tasks.Task LoadData()
        {
            try
            {
                // Clearing first makes the picker rebuild its items even when the same list
                // instance is assigned again.
                price1.ItemsSource = null;
                price1.ItemsSource = RateData;
                // IndexOf matches with Equals; if the rate isn't found, -1 leaves the picker with
                // no item selected.
                int findex = RateData.IndexOf(Premium.PremiumSick);
                price1.SelectedIndex = findex;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
