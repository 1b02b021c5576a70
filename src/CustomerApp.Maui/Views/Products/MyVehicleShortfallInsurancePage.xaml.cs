using CustomerApp.ViewModels.Products;

namespace CustomerApp.Views.Products;

public partial class MyVehicleShortfallInsurancePage : BasePage
{
    public MyVehicleShortfallInsurancePage(MyVehicleShortfallInsuranceViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
