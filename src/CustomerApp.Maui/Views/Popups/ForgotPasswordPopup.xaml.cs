using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class ForgotPasswordPopup : BasePopupPage
{
    public ForgotPasswordPopup(ForgotPasswordViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
