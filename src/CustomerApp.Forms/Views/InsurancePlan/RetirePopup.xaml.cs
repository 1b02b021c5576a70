/*
 * A popup for editing a single amount, Premium.PremiumRe. The constructor stores the premium and
 * shows its value in entryRetire1 with the unit suffix " บาท" appended. The entry's handlers
 * remove that suffix while the entry is focused, reformat the text as it is typed, and add the
 * suffix back on blur. Tapping search parses the text back into Premium.PremiumRe and closes all
 * popups. Tapping close only closes them.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RetirePopup : PopupPage
    {
        PREMIUM_VALUE_MODEL Premium;
        /// <summary>
        /// Shared by both tap commands so that a second tap, while a close is still awaited, does
        /// nothing.
        /// </summary>
        bool FlagClick = true;
        public RetirePopup (PREMIUM_VALUE_MODEL premium)
        {
            InitializeComponent ();

            Premium = new PREMIUM_VALUE_MODEL();

            Premium = premium;
            entryRetire1.Text = PublicClassConvert.TextCommaInt(Premium.PremiumRe.ToString()) + " บาท";

            entryRetire1.Focused += EntryRetire1_Focused;
            entryRetire1.Unfocused += EntryRetire1_Unfocused;
            entryRetire1.TextChanged += EntryRetire1_TextChanged;

            #region ปิดหน้าจอ
            btnClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;

                        await Navigation.PopAllPopupAsync();
                        FlagClick = true;
                    }
                })
            });
            #endregion

            #region ค้นหา
            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;

                        // Replace works whether or not the entry still carries the suffix, so the
                        // value is read the same way in either focus state.
                        Premium.PremiumRe = PublicClassConvert.ChangeToNumeric(entryRetire1.Text.Replace(" บาท", ""));

                        await Navigation.PopAllPopupAsync();

                        FlagClick = true;
                    }
                })
            });
            #endregion
        }

        #region อนุมาน ฟิกหน่วยเงิน
        private void EntryRetire1_Unfocused(object sender, FocusEventArgs e)
        {
            Entry e1 = (Entry)sender;
            // Empty or whitespace text gets no suffix, so a cleared entry does not show the unit
            // alone.
            if (!string.IsNullOrWhiteSpace(e1.Text))
            {
                e1.Text = e1.Text + " บาท";
            }
            else
            {
                e1.Text = e1.Text;
            }
        }

        private void EntryRetire1_Focused(object sender, FocusEventArgs e)
        {
            Entry e1 = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(e1.Text))
            {
                // The suffix is removed so that the user edits the bare number.
                e1.Text = e1.Text.Replace(" บาท", "");
            }
        }

        void EntryRetire1_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry e1 = (Entry)sender;
            // Text that already has the suffix is skipped, so the suffixed values set at startup
            // and on blur are not run through the formatter.
            if (!e1.Text.Contains("บาท"))
            {
                // The count includes commas. For example, "1,234,567,890" has 13 characters, so it
                // is replaced by "999,999,999" before formatting.
                e1.Text = PublicClassConvert.TextCommaInt(e.NewTextValue.Count() > 11 ? "999,999,999" : e.NewTextValue);
            }
        }
        #endregion
    }
}
