/*
 * Backs an estimated next payment popup whose one action, Cancel, closes it.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class EstimatedNextPaymentViewModel : ViewModelBase
{
    public EstimatedNextPaymentViewModel(INavigationService navigationService,
        IPreferences preferences) : base(navigationService, preferences)
    {
    }
    
    /// <summary>
    /// The generator exposes this as CancelCommand.
    /// </summary>
    [RelayCommand]
    public async Task Cancel()
    {
        await NavigationService.ClosePopupAsync();
    }
}
