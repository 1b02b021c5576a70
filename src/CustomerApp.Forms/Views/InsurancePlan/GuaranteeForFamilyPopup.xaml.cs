/*
 * A popup lets the user edit the guarantee premium held in a PREMIUM_VALUE_MODEL. The entry shows
 * the amount with a " บาท" suffix. The suffix is removed on focus so the user edits bare digits,
 * and it is added back on unfocus. The confirm tap strips the suffix, converts the text to a
 * number, stores it in PremiumGua and closes every open popup. The close tap only closes them.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using CustomerApp.Model;
using CustomerApp.PublicClass;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class GuaranteeForFamilyPopup : PopupPage
    {
        /// <summary>
        /// Both taps share this flag, so a second tap is ignored until PopAllPopupAsync finishes.
        /// </summary>
        private bool FlagClick = true;
        PREMIUM_VALUE_MODEL Premium;
        public GuaranteeForFamilyPopup(PREMIUM_VALUE_MODEL premium)
        {
            InitializeComponent();
            Premium = new PREMIUM_VALUE_MODEL();
            Premium = premium;

            entryPremium1.Text = PublicClassConvert.TextCommaInt(Premium.PremiumGua.ToString()) + " บาท";
            entryPremium1.Focused += EntryPremium1_Focused;
            entryPremium1.Unfocused += EntryPremium1_Unfocused;
            entryPremium1.TextChanged += EntryPremium1_TextChanged;

            btClose.GestureRecognizers.Add(new TapGestureRecognizer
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
                        // The suffix is removed first because the unfocus handler may have
                        // appended it.
                        Premium.PremiumGua = PublicClassConvert.ChangeToNumeric(entryPremium1.Text.Replace(" บาท", ""));
                        await Navigation.PopAllPopupAsync(true);
                        FlagClick = true;
                    }
                })
            });

        }

        private void EntryPremium1_Unfocused(object sender, FocusEventArgs e)
        {
            Entry entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.Text = entry.Text + " บาท";
            }
            else
            {
                entry.Text = entry.Text ;

            }
        }
        private void EntryPremium1_Focused(object sender, FocusEventArgs e)
        {
            Entry entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.Text = entry.Text.Replace(" บาท", "");
            }
        }
        private void EntryPremium1_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            // Text holding the suffix, as set at construction or on unfocus, is left untouched, so
            // only bare digits are reformatted.
            if (!entry.Text.Contains("บาท"))
            {
                // Input longer than 11 characters is replaced by the cap "999,999,999" before
                // being passed to TextCommaInt.
                entry.Text = PublicClassConvert.TextCommaInt( e.NewTextValue.Count() > 11 ? "999,999,999" : e.NewTextValue);
            }
        }
    }
}
