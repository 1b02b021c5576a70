/*
 * Backs a confirmation popup and reports the user's choice as a boolean through the base class's
 * result completion source. The popup's texts and edit flag come from the navigation parameters.
 * Prepare fills the bound properties, and Accept or Cancel then sets the result and closes the
 * popup.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models.NavigationParameters;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class LoseProgressViewModel : ViewModelBase<LoseProgressParameters, bool>
{
    [ObservableProperty] private string _title;
    [ObservableProperty] private string _message;
    [ObservableProperty] private string _acceptText;
    [ObservableProperty] private string _cancelText;
    [ObservableProperty] private bool _isEdit;

    public LoseProgressViewModel(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
    {
    }

       /// <summary>
       /// Copies each parameter value into its observable property, so the bound view updates from
       /// these values.
       /// </summary>
       public override void Prepare(LoseProgressParameters parameter)
    {
        Title = parameter.Title;
        Message = parameter.Message;
        AcceptText = parameter.AcceptText;
        CancelText = parameter.CancelText;
        IsEdit = parameter.IsEdit;
    }
    
    [RelayCommand]
    private async Task Accept()
    {
        // TrySetResult is used so a second tap after the result is set does not throw. The result
        // is set before closing, so the waiting caller receives true.
        ResultCompletionSource.TrySetResult(true);
        await NavigationService.ClosePopupAsync();
    }
    
    [RelayCommand]
    private async Task Cancel()
    {
        ResultCompletionSource.TrySetResult(false);
        await NavigationService.ClosePopupAsync();
    }
}
