// Popup shown when a reminder date is in the past: pick another date, or leave it.
using CustomerApp.Enums;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public sealed partial class DateInPastViewModel : ViewModelBaseResult<ReminderEditType>
{
    public DateInPastViewModel(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
    {
    }

    [RelayCommand]
    Task Edit() => Close(ReminderEditType.Edit);

    [RelayCommand]
    Task Cancel() => Close(ReminderEditType.DoNothing);

    private async Task Close(ReminderEditType result)
    {
        await NavigationService.ClosePopupAsync();
        ResultCompletionSource.TrySetResult(result);
    }
}
