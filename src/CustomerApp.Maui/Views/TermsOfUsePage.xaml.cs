/*
 * Modal popup page for the terms of use, presented without a wrapping navigation page because of
 * its ModalPresentation attribute.
 */
using CustomerApp.Attributes;
using CustomerApp.ViewModels;
using CustomerApp.Views.Popups;
using Mopups;

namespace CustomerApp.Views;

[ModalPresentation(WrapInNavigationPage = false)]
public partial class TermsOfUsePage : BasePopupPage
{
    public TermsOfUsePage(TermsOfUseViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
