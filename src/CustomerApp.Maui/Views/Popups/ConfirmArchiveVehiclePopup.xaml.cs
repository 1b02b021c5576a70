using CustomerApp.ViewModels;

namespace CustomerApp.Views.Popups;

public partial class ConfirmArchiveVehiclePopup : BasePopupPage
{
    public ConfirmArchiveVehiclePopup(ConfirmArchiveVehicleViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
