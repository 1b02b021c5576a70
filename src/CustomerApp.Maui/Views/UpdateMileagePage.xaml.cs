/*
 * Mileage update page that binds its injected view model after building the XAML.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class UpdateMileagePage : BasePage
{
    public UpdateMileagePage(UpdateMileageViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
