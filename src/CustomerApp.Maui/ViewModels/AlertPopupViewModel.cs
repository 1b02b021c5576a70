/*
 * Backs an alert popup: Prepare copies the title, details, alert type and icon flag from a Message
 * into bindable properties, and the Cancel command closes the popup.
 */
#region
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Services.NavigationService;
#endregion

namespace CustomerApp.ViewModels;

public sealed partial class AlertPopupViewModel : ViewModelBase, IViewModel<Message>
{
    [ObservableProperty]
    private string? _message = string.Empty;

    [ObservableProperty]
    private bool _showIcon = true;

    [ObservableProperty]
    private PopupType _alertType = PopupType.Success;

    public AlertPopupViewModel(INavigationService navigationService, IPreferences preferences)
        : base(navigationService, preferences)
    {
    }

    /// <summary>
    /// Overwrites every field initialiser default, so Details replaces the empty message even when
    /// Details is null.
    /// </summary>
    public void Prepare(Message parameter)
    {
        Title = parameter.Title;
        Message = parameter.Details;
        AlertType = parameter.Type;
        ShowIcon = parameter.ShowIcon;
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await NavigationService.ClosePopupAsync();
    }
}
