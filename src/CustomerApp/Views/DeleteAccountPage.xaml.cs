namespace CustomerApp.Views;

public partial class DeleteAccountPage
{
    public DeleteAccountPage(ViewModels.DeleteAccountViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        vm.ErrorsChanged += (_, _) =>
        {
            ErrorLabel.Text = vm.GetErrors(nameof(vm.Issue)).OfType<System.ComponentModel.DataAnnotations.ValidationResult>().FirstOrDefault()?.ErrorMessage;
            ErrorLabel.IsVisible = ErrorLabel.Text != null;
        };
    }

    private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        Issue.Focus();
    }
}
