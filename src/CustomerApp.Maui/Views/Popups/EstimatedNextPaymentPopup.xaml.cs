using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class EstimatedNextPaymentPopup : BasePopupPage
{
    public EstimatedNextPaymentPopup(EstimatedNextPaymentViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
