/*
 * Code-behind for a page whose bindings resolve against the injected aftercare warranty view
 * model.
 */
using CustomerApp.ViewModels.Products;

namespace CustomerApp.Views.Products;

public partial class AftercareWarrantyPage : BasePage
{
    public AftercareWarrantyPage(AftercareWarrantyViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
