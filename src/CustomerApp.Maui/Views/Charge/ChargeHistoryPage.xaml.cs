using CustomerApp.ViewModels.Charge;

namespace CustomerApp.Views.Charge;

public partial class ChargeHistoryPage : BasePage
{
    public ChargeHistoryPage(ChargeHistoryViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
