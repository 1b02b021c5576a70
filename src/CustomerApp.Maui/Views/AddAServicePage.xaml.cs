/*
 * Sets the injected view model as binding context before loading the XAML layout.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class AddAServicePage : BasePage
{
    public AddAServicePage(AddAServiceViewModel vm)
    {
        BindingContext = vm;
        InitializeComponent();
    }
}
