/*
 * Shows a rewards page in a web view whose address comes either from a caller or from remote
 * config. IsBusy acts as a loading flag: Prepare and the first appearance set it, and
 * WebviewNavigated clears it once a page loads while online. Connectivity changes are handled only
 * between ViewAppeared and ViewDisappeared, and each one raises IsConnected again for the
 * bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Controls;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class RewardsViewModel : ViewModelBase, IViewModel<string>
{
    private readonly IConfigService _configService;
    private readonly IConnectivity _connectivityService;
    private readonly IAnalyticsService _analyticsService;

    [ObservableProperty] private bool _isRefreshing = false;
    [ObservableProperty] private string _rewardsUrl = string.Empty;

    public RewardsViewModel(INavigationService navigationService, IPreferences preferences, IConfigService configService, IConnectivity connectivityService, IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        Title = "Rewards";
        _configService = configService;
        _connectivityService = connectivityService;
        _analyticsService = analyticsService;
    }

    public async void Prepare(string url)
    {
        // Any address whose host is not the fixed domain or one of its subdomains is dropped
        // without feedback.
        if (!IsUrlOnCompanyDomain(url)) { return; }

        const int timeout = 60000;
        // Polls once a second while an earlier load is still marked busy and gives up after 60
        // polls (60000 ms), then carries on anyway.
        for (int elapsed = 0; IsBusy && elapsed < timeout; elapsed += 1000)
        {
            await Task.Delay(1000);
        }

        IsBusy = true;
        // Clearing the address first makes sure a change is raised even when the new address
        // equals the current one, so the same page still reloads.
        RewardsUrl = string.Empty;
        RewardsUrl = url;
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        OnPropertyChanged(nameof(IsConnected));
        _connectivityService.ConnectivityChanged += ConnectivityService_ConnectivityChanged;
        SetRewardsUrlIfEmpty();
    }

    /// <summary>
    /// Falls back to the configured address only when nothing is set yet, so an address given by
    /// Prepare survives later appearances.
    /// </summary>
    void SetRewardsUrlIfEmpty()
    {
        if (string.IsNullOrEmpty(RewardsUrl))
        {
            IsBusy = true;
            RewardsUrl = _configService.GetString("rewards_url");
        }
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        _connectivityService.ConnectivityChanged -= ConnectivityService_ConnectivityChanged;
    }

    [RelayCommand]
    void PullToRefresh(HybridWebView webView)
    {
        IsRefreshing = true;
        webView.Reload();
    }
    
    void ConnectivityService_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        OnPropertyChanged(nameof(IsConnected));
    }

    public void WebviewNavigated()
    {
        // While offline, both the loading and refresh indicators stay on.
        if (!IsConnected) { return; }
        IsRefreshing = false;
        IsBusy = false;
    }

    /// <summary>
    /// A host passes on an exact match or when it ends with a dot followed by the domain, so a
    /// subdomain is accepted but a host that only ends in the same letters is not; relative or
    /// malformed strings fail TryCreate.
    /// </summary>
    private static bool IsUrlOnCompanyDomain(string url)
    {
        const string companyDomain = "selnevo.com";
        return Uri.TryCreate(url, UriKind.Absolute, out var uri)
               && (uri.Host.Equals(companyDomain, StringComparison.OrdinalIgnoreCase)
                   || uri.Host.EndsWith("." + companyDomain, StringComparison.OrdinalIgnoreCase));
    }
}
