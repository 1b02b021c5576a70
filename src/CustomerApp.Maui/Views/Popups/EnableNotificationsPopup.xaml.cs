using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class EnableNotificationsPopup : BasePopupPage
{
    public EnableNotificationsPopup(EnableNotificationsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
