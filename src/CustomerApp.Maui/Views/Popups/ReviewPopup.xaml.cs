using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class ReviewPopup : BasePopupPage
{
    public ReviewPopup(ReviewPopupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
