using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class LoseProgressPopup : BasePopupPage
{
    public LoseProgressPopup(LoseProgressViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
