using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class UpdateMileagePopup : BasePopupPage
{
    public UpdateMileagePopup(UpdateMileagePopupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
