/*
 * Backs a general confirmation popup: Prepare copies a ConfirmationMessage's heading, body, button
 * text and button style into bound properties, and the Confirm or Cancel command closes the popup
 * and returns true or false to the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Services.NavigationService;
using CustomerApp.Models;
using CustomerApp.Enums;

namespace CustomerApp.ViewModels;

public sealed partial class ConfirmationViewModel : ViewModelBase<ConfirmationMessage, bool>
{

    ///<inheritdoc/>
    public ConfirmationViewModel(INavigationService navigationService, Microsoft.Maui.Storage.IPreferences preferences) 
        : base(navigationService, preferences)
    {
    }

    public override void Prepare(ConfirmationMessage parameter)
    {
        Title = parameter.Heading;
        Body = parameter.Body;
        ConfirmText = parameter.ButtonText;

        // Both flags test the same state, so at most one is true; Destructive gives IsDestructive
        // true and Neutral false, and any other state leaves both false.
        IsDestructive = parameter.state == ButtonState.Destructive;
        Neutral = parameter.state == ButtonState.Neutral;
    }

    [ObservableProperty]
    private string? body;

    /// <summary>
    /// Starts empty rather than null, so the button text is a string even before Prepare runs.
    /// </summary>
    [ObservableProperty]
    private string? confirmText = string.Empty;

    [ObservableProperty]
    private bool isDestructive;

    [ObservableProperty]
    private bool neutral;

    [RelayCommand]
    private async Task Confirm() => await Close(true);

    [RelayCommand]
    private async Task Cancel() => await Close(false);

    /// <summary>
    /// Closes the PopupPage and returns the result
    /// </summary>
    private async Task Close(bool output)
    {
        await NavigationService.ClosePopupAsync();

        ResultCompletionSource.TrySetResult(output);
    }
}
