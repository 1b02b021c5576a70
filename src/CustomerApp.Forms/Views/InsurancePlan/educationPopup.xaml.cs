/*
 * Edits the education premium amount in a popup entry box. The box shows the comma-formatted
 * amount with a " บาท" suffix. Focus events strip the suffix while editing and add it back on
 * leave, and typing is reformatted with commas. The search button parses the text back into the
 * model's PremiumEdu before closing all popups, while the close button discards edits.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class educationPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Shared by both buttons so a second tap is ignored while popups are still closing.
        /// </summary>
        private bool FlagClick = true;
        PREMIUM_VALUE_MODEL Premium = new PREMIUM_VALUE_MODEL();
        public educationPopup(PREMIUM_VALUE_MODEL premium)
        {
            InitializeComponent();

            Premium = new PREMIUM_VALUE_MODEL();
            Premium = premium;

            roomprice1.Text = PublicClassConvert.TextCommaInt(Premium.PremiumEdu.ToString()) + " บาท";
            roomprice1.Focused += Roomprice1_Focused;
            roomprice1.Unfocused += Roomprice1_Unfocused;
            roomprice1.TextChanged += Roomprice1_TextChanged;

            btClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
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
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        // Drops the suffix before parsing, so the stored PremiumEdu is numeric.
                        Premium.PremiumEdu = PublicClassConvert.ChangeToNumeric(roomprice1.Text.Replace(" บาท", ""));
                        await Navigation.PopAllPopupAsync(true);
                        FlagClick = true;
                    }

                })
            });
        }

        private void Roomprice1_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = ((Entry)sender);
            // Skips reformatting while the suffix is shown, which keeps the suffix appended on
            // unfocus out of TextCommaInt.
            if (!entry.Text.Contains("บาท"))
            {
                // The length counts commas too, so any text over 11 characters is capped. For
                // example, typing "1234567890123" becomes "999,999,999".
                entry.Text = PublicClassConvert.TextCommaInt(e.NewTextValue.Count() > 11 ? "999,999,999" : e.NewTextValue);
            }
        }
        private void Roomprice1_Unfocused(object sender, FocusEventArgs e)
        {
            var entry = ((Entry)sender);
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                // Blank text gets no suffix, so an empty box stays empty.
                entry.Text = entry.Text + " บาท";
            }
            else
            {
                entry.Text = entry.Text;
            }
        }
        private void Roomprice1_Focused(object sender, FocusEventArgs e)
        {
            var entry = ((Entry)sender);
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.Text = entry.Text.Replace(" บาท", "");
            }
        }
    }
}
