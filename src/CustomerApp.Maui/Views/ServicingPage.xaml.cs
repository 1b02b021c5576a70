/*
 * Servicing page that asks its scroll view to re-measure whenever the main stack layout resizes,
 * so the scrollable extent follows the content.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class ServicingPage : BasePage
{
    public ServicingPage(ServicingViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        MainStackLayout.SizeChanged += MainStackLayout_SizeChanged;
    }

    void MainStackLayout_SizeChanged(object sender, EventArgs e)
    {
        (ServicingPageScrollView as IView)?.InvalidateMeasure();
    }
}
