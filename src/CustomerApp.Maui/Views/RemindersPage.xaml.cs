/*
 * Reminders page that builds its XAML and binds the injected view model.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class RemindersPage : BasePage
{
    public RemindersPage(RemindersViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
