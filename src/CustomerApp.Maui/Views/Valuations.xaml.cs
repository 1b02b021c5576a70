/*
 * Valuations page that uses its injected view model as the binding context.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class Valuations : BasePage
{
    public Valuations(ValuationsViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
