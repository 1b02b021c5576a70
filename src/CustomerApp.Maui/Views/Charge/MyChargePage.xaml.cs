using CustomerApp.Services;
using CustomerApp.ViewModels.Charge;


namespace CustomerApp.Views.Charge;

public partial class MyChargePage
{
    public MyChargePage(MyChargeViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        
        // Subscribed for the page's lifetime, so every resize of the content grid re-runs the
        // redraw workaround below.
        ContentGrid.SizeChanged += ContentGridOnSizeChanged;
    }

    private void ContentGridOnSizeChanged(object sender, EventArgs e)
    {
        // fixes iOS blank inner screen issue where elements are not drawn until touched
        (ScrollView as IView)?.InvalidateMeasure();
        RefreshView.ForceLayout();
    }
}
