using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class SnackbarPopup : BasePopupPage
{
    public SnackbarPopup(SnackbarViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
