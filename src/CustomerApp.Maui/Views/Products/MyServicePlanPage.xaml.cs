using CustomerApp.ViewModels.Products;

namespace CustomerApp.Views.Products;

public partial class MyServicePlanPage : BasePage
{
    public MyServicePlanPage(MyServicePlanViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
