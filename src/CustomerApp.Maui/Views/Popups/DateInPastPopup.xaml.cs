using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class DateInPastPopup : BasePopupPage
{
    public DateInPastPopup(DateInPastViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
