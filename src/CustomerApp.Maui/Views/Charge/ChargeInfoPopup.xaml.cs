using CustomerApp.ViewModels.Charge;
using CustomerApp.Views.Popups;

namespace CustomerApp.Views.Charge;

public partial class ChargeInfoPopup : BaseModalPopupPage
{
    public ChargeInfoPopup(ChargeInfoPopupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
