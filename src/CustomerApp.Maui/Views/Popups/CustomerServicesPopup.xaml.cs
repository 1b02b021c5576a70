using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class CustomerServicesPopup : BasePopupPage
{
    public CustomerServicesPopup(CustomerServicesViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
