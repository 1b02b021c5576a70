/*
 * App update page bound to its view model that, on iOS, turns off safe-area insets so content can
 * extend to the screen edges.
 */
using CustomerApp.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Page = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace CustomerApp.Views;

public partial class UpdateAppPage : BasePage
{
    public UpdateAppPage(UpdateAppViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;

        this.On<iOS>().SetUseSafeArea(false);
    }
}
