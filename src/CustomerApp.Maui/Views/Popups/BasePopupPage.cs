// The base of the dealer app's Mopups popups (terms, privacy): a PopupPage shown on the popup stack, which tells its view model when it shows, as BasePage does.
using CustomerApp.ViewModels;
using Mopups.Pages;

namespace CustomerApp.Views.Popups;

public class BasePopupPage : PopupPage
{
    protected override void OnAppearing()
    {
        base.OnAppearing();
        (BindingContext as IViewModel)?.ViewAppeared();
    }
}
