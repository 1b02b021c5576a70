using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class VehicleInfoMenuOptionsPopup : BasePopupPage
{
    public VehicleInfoMenuOptionsPopup(VehicleInfoMenuOptionsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
