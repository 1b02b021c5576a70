using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.ReviewService;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class SearchScanViewModel : ViewModelBase, IViewModel<string>
{
    private readonly IGatewayService _gatewayService;

    private readonly IConnectivity _connectivityService;

    private readonly IAnalyticsService _analyticsService;

    private readonly IReviewService _reviewService;

    [ObservableProperty]
    private bool _showSearch = true;

    [ObservableProperty]
    private bool _showScanLoading;

    [ObservableProperty]
    private string _navigateUrl;

    public SearchScanViewModel(INavigationService navigationService,
        IPreferences preferences,
        IGatewayService gatewayService,
        IConnectivity connectivityService,
        IAnalyticsService analyticsService,
        IReviewService reviewService)
        : base(navigationService, preferences)
    {
        _gatewayService = gatewayService;
        _connectivityService = connectivityService;
        _reviewService = reviewService;
        Title = "Search";
        IsBusy = true;
        _analyticsService = analyticsService;
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        ShowNotificationIcon = BasePreferences.Get("IsLoggedInKey", false);
        OnPropertyChanged(nameof(IsConnected));
        _connectivityService.ConnectivityChanged += ConnectivityService_ConnectivityChanged;

        _analyticsService.LogScreenView("Reg plate SERPs");
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        _connectivityService.ConnectivityChanged -= ConnectivityService_ConnectivityChanged;
    }

    [RelayCommand]
    void SearchSelected()
    {
        ShowSearch = true;
        Title = "Search";
    }

    [RelayCommand]
    void ScanSelected()
    {
        ShowSearch = false;
        Title = "Scan";
    }

    [RelayCommand]
    async Task StartScan()
    {
        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
#if ANDROID
        if (status != PermissionStatus.Granted)
        {
            status = await Permissions.RequestAsync<Permissions.Camera>();
        }
#endif
        if (status == PermissionStatus.Granted)
        {
            var encodedImage = await NavigationService.NavigateToModalAsync<ScanRegViewModel, string>();
            if (encodedImage != null)
            {
                await SubmitImageRegistrationSearch(encodedImage).ConfigureAwait(false);
            }
        }
        else
        {
            await NavigationService.ShowErrorPopup("Please enable camera access", "Please allow both Camera and Write Storage permissions in the App settings menu");
        }
    }

    public void Prepare(string url)
    {
        NavigateToUrl(url);
    }

    private void NavigateToUrl(string navigateUrl)
    {
        IsBusy = true;
        NavigateUrl = string.Empty;
        NavigateUrl = navigateUrl;
        SearchSelected();
    }

    private async Task SubmitImageRegistrationSearch(string encodedImage)
    {
        if (encodedImage is null)
        {
            return;
        }

        ShowScanLoading = true;

        _analyticsService.LogAppEvent("VehicleScan");

        try
        {
            var result = await _gatewayService.SubmitImageRegistrationSearch(encodedImage);
            if (result)
            {
                if (result.Value != null && result.Value.Success)
                {
                    _reviewService.IncrementInteraction();
                    NavigateToUrl(result.Value.RedirectUrl);
                }
                else
                {
                    await NavigationService.ShowErrorPopup("No registration found in photo", (result.Value?.ErrorMessage ?? "Sorry, we couldn't find any vehicle details from the photo supplied"));
                }
            }
            else
            {
                await NavigationService.ShowErrorPopup("No registration found in photo", "Sorry, we couldn't find any vehicle details from the photo supplied");
            }
        }
        catch (Exception)
        {
            await NavigationService.ShowErrorPopup("Something went wrong", "Sorry, an unkown error occured");
        }
        finally
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ShowScanLoading = false;
            });
        }
    }

    public void WebviewNavigated()
    {
        if (!IsConnected)
        {
            return;
        }
        IsBusy = false;
    }

    private void ConnectivityService_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        OnPropertyChanged(nameof(IsConnected));
    }
}
