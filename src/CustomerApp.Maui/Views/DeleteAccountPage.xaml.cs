/*
 * Page bound to its delete-account view model; tapping the linked area moves keyboard focus to the
 * Issue input.
 */
namespace CustomerApp.Views;

public partial class DeleteAccountPage
{
    public DeleteAccountPage(ViewModels.DeleteAccountViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        Issue.Focus();
    }
}
