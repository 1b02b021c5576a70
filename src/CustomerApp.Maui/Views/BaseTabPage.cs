/*
 * Starts the view model's InitialiseAsync on a background thread, without awaiting it, only on
 * first appearance.
 */
namespace CustomerApp.Views;

public class BaseTabPage : BasePage
{
    private bool _isInitialised;

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (_isInitialised)
            return;

        Task.Run(ViewModel.InitialiseAsync);
        _isInitialised = true;
    }
}
