using CustomerApp.ViewModels.Products;

namespace CustomerApp.Views.Products;

public partial class MyProtectPlanPage : BasePage
{
    public MyProtectPlanPage(MyProtectPlanViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
