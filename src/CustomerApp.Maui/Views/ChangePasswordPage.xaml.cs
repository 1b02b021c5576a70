/*
 * Loads the XAML layout, then binds the injected password-change view model.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class ChangePasswordPage : BasePage
{
    public ChangePasswordPage(ChangePasswordViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
