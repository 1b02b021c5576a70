using CustomerApp.ViewModels.Products;

namespace CustomerApp.Views.Products;

public partial class MyTrackerView : BasePage
{
    public MyTrackerView(MyTrackerViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
