/*
 * Popup view model that lets the user choose to edit, delete or keep a reminder. Every command
 * ends in Close, which dismisses the popup and then completes the base class's result with the
 * choice; Delete first asks for confirmation.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class EditReminderDateViewModel : ViewModelBaseResult<ReminderEditType>
{
    [ObservableProperty]
    private bool _isContentVisible = true;

    public EditReminderDateViewModel(INavigationService navigationService,
        IPreferences preferences) : base(navigationService, preferences)
    {
    }

    [RelayCommand]
    async Task Cancel()
    {
        await Close(ReminderEditType.DoNothing);
    }

    [RelayCommand]
    async Task Delete()
    {
        // Hides this popup's content while the confirmation popup is shown, and restores it if the
        // user declines so another choice can be made.
        IsContentVisible = false;
        if (await NavigationService.ShowConfirmationPopup("Are you sure you want to delete this reminder?",
                acceptButtonText: "Delete reminder",
                state: ButtonState.Destructive))
        {
            await Close(ReminderEditType.Delete);
        }
        else
        {
            IsContentVisible = true;
        }
    }

    [RelayCommand]
    async Task Edit()
    {
        await Close(ReminderEditType.Edit);
    }

    public async Task Close(ReminderEditType reminderEditType)
    {
        await NavigationService.ClosePopupAsync();
        // Set only after the popup close has been awaited, so whoever awaits the result gets it
        // after the popup is dismissed.
        ResultCompletionSource.TrySetResult(reminderEditType);
    }
}
