/*
 * Binds the page to its injected view model before the XAML tree is built.
 */
using CustomerApp.ViewModels.Products;

namespace CustomerApp.Views.Products;

public partial class DranoroPage : BasePage
{
    public DranoroPage(DranoroViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
