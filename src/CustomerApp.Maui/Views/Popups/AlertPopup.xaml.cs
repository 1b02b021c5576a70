using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class AlertPopup : BasePopupPage
{
    public AlertPopup(AlertPopupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
