/*
 * Sales agreement page that builds its XAML and then binds the injected view model.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class SalesAgreementPage : BasePage
{
    public SalesAgreementPage(SalesAgreementViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
