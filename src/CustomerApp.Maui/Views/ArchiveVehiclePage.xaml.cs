/*
 * Uses the injected ArchiveVehicleViewModel as binding context, set before the XAML layout loads.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class ArchiveVehiclePage : BasePage
{
    public ArchiveVehiclePage(ArchiveVehicleViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
