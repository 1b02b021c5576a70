/*
 * Finance page whose binding context is set before its XAML is built.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class MyFinancePage : BasePage
{
    public MyFinancePage(MyFinanceViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
