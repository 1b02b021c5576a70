/*
 * Notifications page bound to the injected view model. It shows the navigation bar each time it
 * appears.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class NotificationsPage : BasePage
{
	public NotificationsPage(NotificationsViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();
        NavigationPage.SetHasNavigationBar(this, true);
    }
}
