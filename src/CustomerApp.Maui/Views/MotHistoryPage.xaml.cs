/*
 * Shows MOT history bound to the injected view model, and re-measures the scroll view whenever the
 * main stack layout changes size.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class MotHistoryPage : BasePage
{
    public MotHistoryPage(MotHistoryViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        MainStackLayout.SizeChanged += MainStackLayout_SizeChanged;
    }
    
    private void MainStackLayout_SizeChanged(object sender, EventArgs e)
    {
        MotHistoryScrollView?.InvalidateMeasure();
    }
}
