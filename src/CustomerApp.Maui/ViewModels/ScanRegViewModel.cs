/*
 * Hosts a camera view that hands back a captured image as a base64 string through the awaitable
 * Result, or null if the user leaves without taking one.
 */
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class ScanRegViewModel : ViewModelBase, IViewModelResult<string>
{
    public ScanRegViewModel(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences) { }

    private readonly TaskCompletionSource<string> _resultCompletionSource = new();

    public Task<string> Result => _resultCompletionSource.Task;

    public override void ViewDisappeared()
    {
        // Completing with null here keeps a caller awaiting Result from waiting forever after a
        // back navigation.
        var task = _resultCompletionSource.Task;
        if (task is not null && !task.IsCompleted && !task.IsFaulted)
            _resultCompletionSource.TrySetResult(null);
        
        base.ViewDisappeared();
    }

    [RelayCommand]
    private async Task PhotoTaken(string base64ImageString)
    {
        // The result is set before popping so the ViewDisappeared check finds the task completed
        // and keeps the photo.
        _resultCompletionSource.TrySetResult(base64ImageString);
        await NavigationService.PopAsync();
    }

    [RelayCommand]
    private async Task GoBack()
    {
        await NavigationService.PopAsync();
    }
}
