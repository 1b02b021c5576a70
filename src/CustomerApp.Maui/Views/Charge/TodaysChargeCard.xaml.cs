/*
 * Card view that hides an error indicator once the item selection changes.
 */
namespace CustomerApp.Views.Charge;

public partial class TodaysChargeCard
{
    public TodaysChargeCard()
    {
        InitializeComponent();
    }

    private void ItemsView_SelectionChanged(object sender, SelectedItemChangedEventArgs e)
    {
        // Any selection change hides the error.
        OptionalData.IsErrorVisible = false;
    }
}
