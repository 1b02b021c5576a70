/*
 * Shows a registration in a popup and reports the user's choice back to the caller as a boolean.
 * Prepare stores the passed text for binding. Confirm or Cancel then closes the popup and
 * completes the inherited result source with true or false.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class RegistrationConfirmViewModel : ViewModelBase<string, bool>
{
    [ObservableProperty]
    private string _registration = string.Empty;

    public RegistrationConfirmViewModel(INavigationService navigationService, IPreferences preferences)
        : base(navigationService, preferences)
    {
    }

    public override void Prepare(string parameter)
    {
        Registration = parameter;
    }

    [RelayCommand]
    private async Task Confirm()
    {
        await Close(true);
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await Close(false);
    }

    private async Task Close(bool output)
    {
        await NavigationService.ClosePopupAsync();
        // The result is set only after the popup has closed, so the caller awaiting it resumes
        // with the popup already gone.
        ResultCompletionSource.TrySetResult(output);
    }
}
