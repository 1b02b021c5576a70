/*
 * Privacy popup page bound to the injected view model. Its attribute asks for modal presentation
 * without a wrapping navigation page.
 */
using CustomerApp.Attributes;
using CustomerApp.ViewModels;
using CustomerApp.Views.Popups;

namespace CustomerApp.Views;

[ModalPresentation(WrapInNavigationPage = false)]
public partial class PrivacyPage : BasePopupPage
{
    public PrivacyPage(PrivacyViewModel vm)
	{
		InitializeComponent();

		BindingContext = vm;
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
