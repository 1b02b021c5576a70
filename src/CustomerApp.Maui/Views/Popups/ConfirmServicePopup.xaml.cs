using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class ConfirmServicePopup : BasePopupPage
{
    public ConfirmServicePopup(ConfirmServicePopupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
