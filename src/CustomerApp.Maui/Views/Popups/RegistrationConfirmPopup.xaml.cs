using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class RegistrationConfirmPopup : BasePopupPage
{
    public RegistrationConfirmPopup(RegistrationConfirmViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
