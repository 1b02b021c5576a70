/*
 * Card view whose code-behind only loads its XAML layout.
 */
namespace CustomerApp.Views.Charge;

public partial class MyChargingCard
{
    public MyChargingCard()
    {
        InitializeComponent();
    }
}
