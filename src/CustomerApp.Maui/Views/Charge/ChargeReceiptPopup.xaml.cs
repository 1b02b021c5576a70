/*
 * Modal popup page whose XAML bindings resolve against the view model passed to its constructor.
 */
using CustomerApp.ViewModels.Charge;
using CustomerApp.Views.Popups;

namespace CustomerApp.Views.Charge;

public partial class ChargeReceiptPopup : BaseModalPopupPage
{
	public ChargeReceiptPopup(ChargeReceiptPopupViewModel vm)
	{
		InitializeComponent();

		BindingContext = vm;
	}
}
