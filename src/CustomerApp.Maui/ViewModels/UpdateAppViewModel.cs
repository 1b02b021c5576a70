/*
 * Backs an update prompt whose single command awaits the update service's LaunchAppStore call; it
 * holds no other state.
 */
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.UpdateService;

namespace CustomerApp.ViewModels;

public sealed partial class UpdateAppViewModel : ViewModelBase
{
    private readonly IUpdateService _updateService;

    public UpdateAppViewModel(INavigationService navigationService, IPreferences preferences, IUpdateService updateService) : base(navigationService, preferences)
    {
        _updateService = updateService;
    }

    [RelayCommand]
    private async Task Update()
    {
        await _updateService.LaunchAppStore();
    }
}
