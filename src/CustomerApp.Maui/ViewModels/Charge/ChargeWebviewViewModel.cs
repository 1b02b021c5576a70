/*
 * Drives a web view page: Prepare turns the given url into a server address for the view to load,
 * and the view reports navigation and a session id back. Closing completes the base result with
 * that id and pops the page. IsConnected is re-raised on connectivity changes while the view is
 * shown.
 */
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.Api;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels.Charge;

public sealed partial class ChargeWebviewViewModel : ViewModelBase<string, string>
{
    private readonly IConnectivity _connectivityService;

    [ObservableProperty] private string _url = "";

    private string _sessionId;
    
    public ChargeWebviewViewModel(INavigationService navigationService, IPreferences preferences,
                                  IConnectivity      connectivityService) : base(navigationService, preferences)
    {
        ShowNotificationIcon = false;
        // Busy stays on until WebviewNavigated runs while connected, so a load that finishes
        // offline keeps the busy state.
        IsBusy               = true;
        _connectivityService = connectivityService;
    }

    public override void Prepare(string url)
    {
        Url = LoggingHttpClientHandler.ServerAddress(url);
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        OnPropertyChanged(nameof(IsConnected));
        // Subscribed only while visible; ViewDisappeared removes the handler again.
        _connectivityService.ConnectivityChanged += ConnectivityService_ConnectivityChanged;
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        _connectivityService.ConnectivityChanged -= ConnectivityService_ConnectivityChanged;
    }
    
    private void ConnectivityService_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        OnPropertyChanged(nameof(IsConnected));
    }

    public void WebviewNavigated()
    {
        if (!IsConnected) return;
        IsBusy = false;
    }

    #region Commands

    [RelayCommand]
    private async Task Close()
    {
        // TrySetResult lets Close run twice without throwing; the result is null if SetSessionId
        // never ran.
        ResultCompletionSource.TrySetResult(_sessionId);
        await NavigationService.PopAsync().ConfigureAwait(false);
    }

    public void SetSessionId(string sessionId)
    {
        _sessionId        = sessionId;
        // Not awaited, so the caller returns before the pop completes.
        Close().SafeFireAndForget();
    }

    #endregion
}
