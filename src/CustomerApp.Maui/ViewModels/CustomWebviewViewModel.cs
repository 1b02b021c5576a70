/*
 * Drives a web view page. Prepare sets the URL through LoggingHttpClientHandler.ServerAddress,
 * along with the title and extra data. Close either prompts before leaving or pops the page.
 * Connectivity events are listened to only between ViewAppeared and ViewDisappeared, so
 * IsConnected bindings stay current while the page is shown.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Services.Api;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Networking;

namespace CustomerApp.ViewModels;

public partial class CustomWebviewViewModel : ViewModelBase, IViewModel<CustomWebviewModel>
{
    private readonly IConnectivity _connectivityService;

    public CustomWebviewViewModel(INavigationService navigationService, Microsoft.Maui.Storage.IPreferences preferences, IConnectivity connectivityService) : base(navigationService, preferences)
    {
        ShowNotificationIcon = false;
        _connectivityService = connectivityService;
    }

    public Dictionary<string, object>? CustomData { get; private set; }

    [ObservableProperty]
    private string? url;

    [ObservableProperty]
    public bool showDismissPopup;

    public void Prepare(CustomWebviewModel model)
    {
        CustomData = model.CustomData;
        Url = LoggingHttpClientHandler.ServerAddress(model.Url);
        Title = model.Title;
    }

    [RelayCommand]
    public async Task Close()
    {
        // When ShowDismissPopup is set, leaving goes through PromptGoBackAlert instead of popping
        // the page directly.
        if (ShowDismissPopup)
        {
            await PromptGoBackAlert().ConfigureAwait(false);
        }
        else
        {
            await NavigationService.PopAsync().ConfigureAwait(false);
        }
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        // This is raised on appear so bindings re-read IsConnected, which may have changed while
        // no handler was subscribed.
        OnPropertyChanged(nameof(this.IsConnected));
        _connectivityService.ConnectivityChanged += ConnectivityService_ConnectivityChanged;
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        // This pairs with the subscription in ViewAppeared, so repeated appear and disappear
        // cycles do not stack handlers.
        _connectivityService.ConnectivityChanged -= ConnectivityService_ConnectivityChanged;
    }

    private void ConnectivityService_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        OnPropertyChanged(nameof(this.IsConnected));
    }  

    public void WebviewNavigated()
    {
        // IsBusy is left set while offline, so the busy state lasts until a navigation completes
        // while connected.
        if (!IsConnected)
        {
            return;
        }

        IsBusy = false;
    }
}
