/*
 * Shows the sales agreement for one vehicle and lets the user open it as a PDF in another app.
 * Prepare has to run first, because it stores the vehicle id and loads its details.
 * InitialiseAsync then looks up the purchase for that id, uses its order id to fetch the
 * agreement, and switches the screen to either an open-externally button or a pending message. The
 * fetched file path is kept for OpenExternal, which also counts a review interaction when the
 * launch succeeds.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.ReviewService;
using CustomerApp.Services.SalesAgreementService;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;


public partial class SalesAgreementViewModel : ViewModelBase, IViewModel<Guid>
{
    private readonly ISalesAgreementService _salesAgreementService;
    private readonly IGatewayService _gatewayService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IReviewService _reviewService;

    [ObservableProperty] private VehicleDetails? _vehicleDetails;

    /// <summary>
    /// Set by Prepare and read by InitialiseAsync; it stays an empty Guid until Prepare runs.
    /// </summary>
    private Guid _vehicleId;
    /// <summary>
    /// Local path returned by the agreement service; it stays null until an agreement is found.
    /// </summary>
    private string _filePath;

    [ObservableProperty] private WebViewSource? _mySource;
    [ObservableProperty] private bool _webviewVisible;
    [ObservableProperty] private bool _pendingScreenVisible;
    [ObservableProperty] private bool _openExternalVisible;

    public SalesAgreementViewModel(INavigationService navigationService, IPreferences preferences, ISalesAgreementService salesAgreementService, IGatewayService gatewayService, IAnalyticsService analyticsService, IReviewService reviewService) : base(navigationService, preferences)
    {
        _salesAgreementService = salesAgreementService;
        _gatewayService = gatewayService;
        _analyticsService = analyticsService;
        Title = "Sales Agreement";
        _reviewService = reviewService;
    }

    public void Prepare(Guid vehicleId)
    {
        IsBusy = true;
        _vehicleId = vehicleId;
        VehicleDetails = _gatewayService.GetVehicleDetails(_vehicleId);
    }

    public override async Task InitialiseAsync()
    {
        IsBusy = true;

        await base.InitialiseAsync().ConfigureAwait(false);

        var quotePurchaseDetails = await _gatewayService.GetVehiclePurchase(_vehicleId, false);

        // Without a purchase there is no order id, so neither OpenExternalVisible nor
        // PendingScreenVisible is set.
        if (quotePurchaseDetails == null)
            return;

        var orderId = quotePurchaseDetails.OrderId.ToString();

        await SetupDocumentScreen(orderId);
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("Doc Pack");
    }

    private async Task SetupDocumentScreen(string orderId)
    {
        // A null path means no agreement is available yet, and the pending screen is shown
        // instead.
        var filePath = await _salesAgreementService.GetSalesAgreement(orderId);
        
        if (filePath != null)
        {
            OpenExternalVisible = true;
            _filePath = filePath;
        }
        else
        {
            PendingScreenVisible = true;
        }

        IsBusy = false;
    }

    [RelayCommand]
    Task BackToDashboard()
    {
        return NavigationService.PopAsync();
    }

    [RelayCommand]
    private async Task OpenSupportFormAsync()
    {
        await NavigationService.NavigateToAsync<SupportViewModel>();
    }

    [RelayCommand]
    async Task OpenExternal()
    {
        // The file must still exist on disk before launching; if it is missing, the command does
        // nothing.
        if (_filePath != null && File.Exists(_filePath))
        {
            var promptRequest = new OpenFileRequest()
            {
                File = new ReadOnlyFile(_filePath),
                Title = "Open Sales Agreement PDF",
            };

            // Any failure from the launcher is reported as no app being able to open a PDF, and
            // the interaction is counted only after a successful launch.
            try
            {
                await Launcher.OpenAsync(promptRequest);
                _reviewService.IncrementInteraction();
            }
            catch
            {
                await NavigationService.ShowErrorPopup(string.Empty, "There are no compatible PDF apps installed on this device");
            }
        }
    }
}
