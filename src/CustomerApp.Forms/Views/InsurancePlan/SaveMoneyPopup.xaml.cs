/*
 * A popup lets the user edit a premium savings amount, shown with a " บาท" suffix, and on confirm
 * parses it back into the PREMIUM_VALUE_MODEL passed in. Focusing the entry strips the suffix for
 * editing. Losing focus appends it again. Each text change is reformatted with TextCommaInt. Both
 * buttons close every open popup.
 */
using System.Linq;
using CustomerApp.Model;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CustomerApp.PublicClass.PublicClassConvert;

namespace CustomerApp.Views.InsurancePlan {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SaveMoneyPopup : PopupPage {
		/// <summary>
		/// Shared by both buttons: it ignores further taps until the pending popup close completes.
		/// </summary>
		private bool FlagClick = true;
		PREMIUM_VALUE_MODEL Premium = new PREMIUM_VALUE_MODEL ();
		public SaveMoneyPopup (PREMIUM_VALUE_MODEL premium) {
			InitializeComponent ();
			Premium = new PREMIUM_VALUE_MODEL ();
			this.Premium = premium;
			entrySaveMoney.Text = $"{TextCommaInt (Premium.PremiumSave.ToString ())} บาท";

			entrySaveMoney.Focused += EntrySaveMoney_Focused;
			entrySaveMoney.Unfocused += EntrySaveMoney_Unfocused;
			entrySaveMoney.TextChanged += EntrySaveMoney_TextChanged;

			btnClose.GestureRecognizers.Add (new TapGestureRecognizer () {
				Command = new Command (async () => {
					if (FlagClick) {
						FlagClick = false;
						await Navigation.PopAllPopupAsync ();
						FlagClick = true;
					}
				})
			});

			btnSearch.GestureRecognizers.Add (new TapGestureRecognizer () {
				Command = new Command (async () => {
					if (FlagClick) {
						FlagClick = false;
						// The suffix is removed before parsing, since the entry may still show it
						// when focus has already left.
						Premium.PremiumSave = ChangeToNumeric (entrySaveMoney.Text.Replace (" บาท", ""));
						await Navigation.PopAllPopupAsync ();
						FlagClick = true;
					}
				})
			});
		}

		private void EntrySaveMoney_Unfocused (object sender, FocusEventArgs e) {
			Entry entrySaveMoney = (Entry) sender;
			if (!string.IsNullOrWhiteSpace (entrySaveMoney.Text)) {
				entrySaveMoney.Text = entrySaveMoney.Text + " บาท";
			} else {
				entrySaveMoney.Text = entrySaveMoney.Text;
			}
		}
		private void EntrySaveMoney_Focused (object sender, FocusEventArgs e) {
			Entry entrySaveMoney = (Entry) sender;
			if (!string.IsNullOrWhiteSpace (entrySaveMoney.Text)) {
				entrySaveMoney.Text = entrySaveMoney.Text.Replace (" บาท", "");
			}
		}

		private void EntrySaveMoney_TextChanged (object sender, TextChangedEventArgs e) {
			Entry entrySaveMoney = (Entry) sender;
			// Text that already contains the suffix is left unchanged. Otherwise, input longer
			// than 11 characters is replaced by the cap 999,999,999, so a 12-character entry
			// becomes that value.
			if (!entrySaveMoney.Text.Contains ("บาท")) {
				entrySaveMoney.Text = TextCommaInt (e.NewTextValue.Count () > 11 ? "999,999,999" : e.NewTextValue);
			}
		}
	}
}
