/*
 * Products page that builds its XAML and binds the injected view model.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class MyProductsPage : BasePage
{
	public MyProductsPage(MyProductsViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}
}
