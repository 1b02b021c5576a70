/*
 * Holds the text and style flags that a snackbar view binds to, filled from SnackbarParameters in
 * Prepare before it is shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class SnackbarViewModel : ViewModelBase, IViewModel<SnackbarParameters>
{
    [ObservableProperty]
    string message = string.Empty;

    [ObservableProperty]
    string subheader;

    [ObservableProperty]
    bool warningMessage;

    [ObservableProperty]
    bool hasSubheader;

    public SnackbarViewModel(INavigationService navigationService, IPreferences preferences)
     : base(navigationService, preferences)
    {
    }

    public void Prepare(SnackbarParameters parameters)
    {
        Message = parameters.Heading;
        Subheader = parameters.Body;
        Message = parameters.Heading;
        // Any type other than Warning leaves the warning styling off.
        WarningMessage = parameters.Type == SnackbarType.Warning;
        // True only when the body has visible characters, so a null body or one of " " hides the
        // subheader.
        HasSubheader = !string.IsNullOrWhiteSpace(Subheader);
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();
    }
}
