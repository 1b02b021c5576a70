using CustomerApp.ViewModels.Products;

namespace CustomerApp.Views.Products;

public partial class AutocareWarrantyPage : BasePage
{
    public AutocareWarrantyPage(AutocareWarrantyViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
