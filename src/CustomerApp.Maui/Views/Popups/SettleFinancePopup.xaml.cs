using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class SettleFinancePopup : BasePopupPage
{
    public SettleFinancePopup(SettleFinanceViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
