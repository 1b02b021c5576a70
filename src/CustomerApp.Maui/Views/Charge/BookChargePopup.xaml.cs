using CustomerApp.ViewModels.Charge;
using CustomerApp.Views.Popups;

namespace CustomerApp.Views.Charge;

public partial class BookChargePopup : BaseModalPopupPage
{
    public BookChargePopup(BookChargeViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
