using CustomerApp.ViewModels.Charge;

namespace CustomerApp.Views.Charge;

public partial class ChargeBookingsPage : BasePage
{
    public ChargeBookingsPage(ChargeBookingsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
