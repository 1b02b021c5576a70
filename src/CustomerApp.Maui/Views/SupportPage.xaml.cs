/*
 * Support form page that connects view-model validation to the UI. The view model gets callbacks
 * that focus the name, email, registration and issue inputs. Error changes update a label with the
 * first Issue message. A property change on the issue control re-runs validation only while errors
 * already exist, so messages can clear as input is corrected.
 */
using System.ComponentModel;
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class SupportPage : BasePage
{
    public SupportViewModel ViewModel => BindingContext as SupportViewModel ?? throw new InvalidOperationException();

    public SupportPage(SupportViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;

        ViewModel.ErrorsChanged += ViewModel_ErrorsChanged;

        vm.FocusOnNameAction = () =>
        {
            NameEntry.Focus();
        };

        vm.FocusOnEmailAction = () =>
        {
            EmailEntry.Focus();
        };

        vm.FocusOnRegistrationAction = () =>
        {
            RegistrationEntry.Focus();
        };

        vm.FocusOnIssueAction = () =>
        {
            Issue.Focus();
        };
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Detaches the handler added in the constructor, so the view model's event no longer
        // references this page.
        ViewModel.ErrorsChanged -= ViewModel_ErrorsChanged;
    }

    void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
    {
        // Only the first ValidationResult for Issue is shown; when there is none, the label is
        // hidden.
        var issue = ViewModel.GetErrors("Issue").OfType<System.ComponentModel.DataAnnotations.ValidationResult>().FirstOrDefault();
        if (issue == null)
        {
            ErrorLabel.IsVisible = false;
        }
        else
        {
            ErrorLabel.IsVisible = true;
            ErrorLabel.Text = issue.ErrorMessage;
        }
    }

    void TapGestureRecognizer_OnTapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        Issue.Focus();
    }

    void Issue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (this.BindingContext is SupportViewModel vm && vm.HasErrors)
            vm.ValidateErrors();
    }
}
