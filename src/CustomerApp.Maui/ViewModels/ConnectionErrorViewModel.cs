/*
 * Backs the popup shown when there is no internet connection; it sets a fixed title and its only
 * command dismisses the popup.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input; 
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public partial class ConnectionErrorViewModel : ViewModelBase
{
    ///<inheritdoc/>
    public ConnectionErrorViewModel(INavigationService navigationService,  Microsoft.Maui.Storage.IPreferences preferences) : base(navigationService, preferences)
    {
        Title = "No internet connection";
    }

    [RelayCommand]
    public async Task CloseTapped() => await NavigationService.ClosePopupAsync();
}
