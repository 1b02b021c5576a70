/*
 * Loads the XAML layout, then binds the injected developer-settings view model as context.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class DeveloperSettingsPage : BasePage
{
    public DeveloperSettingsPage(DeveloperSettingsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
