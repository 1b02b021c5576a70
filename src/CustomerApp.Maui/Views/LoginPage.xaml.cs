/*
 * Login tab page bound to the injected view model, which receives delegates for focusing the
 * username and password entries. It starts with the unselected tab icon, opts out of the iOS safe
 * area, and requests a translucent Android status bar each time it appears.
 */
using CustomerApp.Helpers;
using CustomerApp.Resources.Strings;
using CustomerApp.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace CustomerApp.Views;

public partial class LoginPage : BaseTabPage, ITabPage
{
    public ImageSource SelectedImageSource { get; } = ImageSource.FromFile("login_icon_filled_grey.png");
    public ImageSource UnSelectedImageSource { get; } = ImageSource.FromFile("login_icon_grey.png");

    public LoginPage(LoginViewModel vm)
    {
        InitializeComponent();
        
        this.BindingContext = vm;
        this.IconImageSource = UnSelectedImageSource;

        // Set after InitializeComponent, since the named entries exist only from then on.
        vm.FocusOnPasswordAction = () => PasswordEntry.Focus();
        vm.FocusOnUsernameAction = () => UsernameEntry.Focus();

        On<iOS>().SetUseSafeArea(false);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.Window?.AddFlags(Android.Views.WindowManagerFlags.TranslucentStatus);
        
    }
}
