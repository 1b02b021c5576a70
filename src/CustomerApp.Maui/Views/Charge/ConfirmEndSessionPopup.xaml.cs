/*
 * Modal popup page that binds its XAML to the confirmation view model passed to its constructor.
 */
using CustomerApp.ViewModels.Charge;
using CustomerApp.Views.Popups;

namespace CustomerApp.Views.Charge;

public partial class ConfirmEndSessionPopup : BaseModalPopupPage
{
	public ConfirmEndSessionPopup(ConfirmEndSessionViewModel vm)
	{
		InitializeComponent();

		BindingContext = vm;
	}
}
