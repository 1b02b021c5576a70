using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class ConfirmationPopup : BasePopupPage
{
    public ConfirmationPopup(ConfirmationViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
