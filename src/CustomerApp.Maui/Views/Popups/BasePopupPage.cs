// The base of the dealer app's Mopups popups (terms, privacy): a PopupPage shown on the popup stack.
using Mopups.Pages;

namespace CustomerApp.Views.Popups;

public class BasePopupPage : PopupPage
{
}
