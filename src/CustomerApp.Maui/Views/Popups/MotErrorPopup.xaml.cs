using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class MotErrorPopup : BasePopupPage
{
    public MotErrorPopup(MotErrorPopupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
