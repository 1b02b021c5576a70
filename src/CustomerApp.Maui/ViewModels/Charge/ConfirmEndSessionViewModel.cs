/*
 * Confirmation dialog with a bool result: Confirm sets Confirmed to true and closes, while Close
 * alone reports whatever Confirmed holds, which is false unless it was set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels.Charge;

public partial class ConfirmEndSessionViewModel : ViewModelBaseResult<bool>
{
    [ObservableProperty] private bool _confirmed;
    
    private bool _isExecuting;
    
    public ConfirmEndSessionViewModel(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
    {
    }

    [RelayCommand]
    private async Task Close()
    {
        // Guards against a second Close, such as a double tap, while the pop is still in progress.
        if (_isExecuting)
        {
            return;
        }

        _isExecuting = true;
        ResultCompletionSource.TrySetResult(Confirmed);
        
        await NavigationService.PopAsync();

        _isExecuting = false;
    }
    
    [RelayCommand]
    private async Task Confirm()
    {
        Confirmed = true;
        
        await Close().ConfigureAwait(false);
    }
}
