/*
 * Privacy settings page that builds its XAML and binds the injected view model.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class PrivacySettingsPage : BasePage
{
    public PrivacySettingsPage(PrivacySettingsViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
