/*
 * Drives the car dashboard tab. It loads dashboard data through the gateway, turns purchases and
 * pending orders into a scrollable list of vehicle entries, chooses a current vehicle and fills a
 * set of per-card child view models for it. SetupData is the shared loading path, reached from
 * initialisation, pull-to-refresh, retry, connectivity changes while still loading, and
 * UpdateDashboardMessage. Switching vehicles goes through SetSelectedVehicleInfo, which cancels
 * any earlier switch, then ChangeDisplayVehicle, which holds a one-slot semaphore while it reloads
 * the cards. The private _currentVehicle is the state they all share, and the CurrentState string
 * ("Loading", "Success", "NoCars", "Error") picks which screen the view shows.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using AsyncAwaitBestPractices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Messages;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Models.Gift;
using CustomerApp.Models.User;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.ImageService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.NotificationService;
using CustomerApp.Services.ProductsService;
using CustomerApp.Services.ReviewService;
using CustomerApp.Services.UpdateService;
using CustomerApp.ViewModels.Charge;
using CustomerApp.ViewModels.Dashboard;
using CustomerApp.ViewModels.Products;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public partial class MyCarViewModel : ViewModelBase, IRecipient<UpdateDashboardMessage>, IRecipient<UpdateCurrentVehicleMessage>
{
    private readonly INotificationService _notificationService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IGatewayService _gatewayService;
    private readonly IProductsService _productsService;
    private readonly IConfigService _configService;
    private readonly IUpdateService _updateService;
    private readonly IConnectivity _connectivity;
    private readonly IImageService _imageService;
    private readonly IReviewService _reviewService;
    private readonly IChargeService _chargeService;
    /// <summary>
    /// Backs VehicleInfoScrollToEvent; the int it carries is an index into VehicleInfos. Handlers
    /// are held weakly, so a subscribed view is not kept alive by this view model.
    /// </summary>
    private readonly WeakEventManager<int> _weakEventManager = new();

    /// <summary>
    /// The vehicle whose cards are shown. It is null until HandleCurrentVehicle first runs. Its
    /// OrderType decides whether Purchase or PendingOrder is read, and it is kept across refreshes
    /// when the same vehicle still exists in the new data.
    /// </summary>
    private CurrentVehicle _currentVehicle;
    /// <summary>
    /// Initial and maximum count of 1, so only one ChangeDisplayVehicle body runs at a time and
    /// card setups for two vehicles never interleave.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    /// <summary>
    /// Replaced on every SetSelectedVehicleInfo call, with the previous source cancelled, so an
    /// older vehicle switch stops once a newer one starts.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new();

    [ObservableProperty]
    private List<VehicleInfo> _vehicleInfos = new();

    [ObservableProperty]
    private bool _isLoggedIn;
    [ObservableProperty]
    private bool _hasConnection;
    [ObservableProperty]
    private bool _isNotLoggedIn;
    [ObservableProperty]
    private int _numUnreadNotifications;
    [ObservableProperty]
    private bool _showValuationsCard = true;
    [ObservableProperty]
    private bool _showAutopartsCard;
    [ObservableProperty]
    private string _name = string.Empty;
    [ObservableProperty]
    private string _greeting = string.Empty;
    [ObservableProperty]
    private int _activeProductsCount;
    [ObservableProperty]
    private bool _showViewAllButton;
    [ObservableProperty]
    private ServicingCardViewModel _servicingCardViewModel;
    [ObservableProperty]
    private FinanceCardViewModel _financeCardViewModel;
    [ObservableProperty]
    private MileageCardViewModel _mileageCardViewModel;
    [ObservableProperty]
    private RemindersCardViewModel _remindersCardViewModel;
    [ObservableProperty]
    private MotCardViewModel _motCardViewModel;
    [ObservableProperty]
    private List<Product> _myProducts = new();
    [ObservableProperty]
    private PromoCardViewModel _promoCardViewModel;
    [ObservableProperty]
    private MyChargingCardViewModel _myChargingCardViewModel;
    [ObservableProperty]
    private bool _showPurchaseScreen;
    [ObservableProperty]
    private bool _shouldShowProductsCard = true;
    [ObservableProperty]
    private bool _showPromoCard;
    [ObservableProperty]
    private bool _showPendingScreen;
    [ObservableProperty]
    private bool _hasUnclaimedGift;
    [ObservableProperty]
    private bool _showGiftBanner;
    [ObservableProperty]
    private string _selectedGiftName;
    [ObservableProperty]
    private string _autopartsCardText;
    [ObservableProperty]
    private bool _isSkeletonLoaderVisible;
    [ObservableProperty]
    private GiftSelectionParameters _giftParameters;
    /// <summary>
    /// Starts as "Loading". While it stays "Loading", a connectivity change triggers another
    /// SetupData. That is the case when the first load returned early on an internet error or a
    /// failed update check.
    /// </summary>
    [ObservableProperty]
    private string _currentState = "Loading";
    [ObservableProperty]
    private bool _isCurrentVehicleLoaded;
    [ObservableProperty]
    private bool _isFeedbackRequested;

    /// <summary>
    /// Cleared only after HandleAppUpdate returns true. If it returns false, SetupData stops there
    /// and the check runs again on the next call.
    /// </summary>
    private bool _checkForUpdate = true;

    public event EventHandler<int> VehicleInfoScrollToEvent
    {
        add => _weakEventManager.AddEventHandler(value);
        remove => _weakEventManager.RemoveEventHandler(value);
    }

    public MyCarViewModel(
        INavigationService navigationService,
        INotificationService notificationService,
        IAnalyticsService analyticsService,
        IGatewayService gatewayService,
        IConnectivity connectivity,
        IPreferences preferences,
        IMessenger messenger,
        IConfigService configService,
        IProductsService productsService,
        IUpdateService updateService,
        IImageService imageService,
        IReviewService reviewService,
        IChargeService chargeService)
        : base(navigationService, preferences)
    {
        _notificationService = notificationService;
        _analyticsService = analyticsService;
        _gatewayService = gatewayService;
        _productsService = productsService;
        _configService = configService;
        _updateService = updateService;
        _connectivity = connectivity;
        _imageService = imageService;
        _chargeService = chargeService;
        messenger
            .Register<UpdateDashboardMessage>(this);
        messenger
            .Register<UpdateCurrentVehicleMessage>(this);
        // Kept hidden until ViewAppeared reads the saved login flag.
        ShowNotificationIcon = false;
        _reviewService = reviewService;
    }

    [RelayCommand]
    private async Task PullToRefresh()
    {
        // SetupData catches its own exceptions, so IsBusy is reset even when loading fails.
        IsBusy = true;
        await SetupData(true);
        IsBusy = false;
    }

    [RelayCommand]
    private async Task VehicleInfoMoreMenu(Guid vehicleInfoId)
    {
        // Null when there is no current vehicle or it is a pending order. A null never equals a
        // Guid, so the menu only opens for the current purchase's own entry.
        var purchaseVehicleId = _currentVehicle?.Purchase?.VehicleId;
        if (purchaseVehicleId == vehicleInfoId)
        {
            await NavigationService.NavigateToPopupAsync<VehicleInfoMenuOptionsViewModel, Guid>(purchaseVehicleId.Value);
        }
    }


    [RelayCommand]
    private async Task NavigateToGift()
    {
        // GiftParameters and HasUnclaimedGift are filled by SetupGiftInfo, so this does nothing
        // until a pending order with gift data has been set up.
        if (!HasUnclaimedGift)
        {
            return;
        }

        if (GiftParameters?.GiftOptions == null)
        {
            return;
        }

        // Waits for the gift page to close and return its result; a null or false result leaves
        // the dashboard as it is.
        var giftResult = await NavigationService.NavigateToAsync<SelectGiftViewModel, GiftSelectionParameters, GiftSelectionResult>(GiftParameters);

        // Refresh dashboard if new gift selected
        if (giftResult != null && giftResult.Result)
        {
            _reviewService.IncrementInteraction();
            await NavigationService.ShowSuccessPopup("It's in the bag!", giftResult.Message);
            // Forces a fresh dashboard fetch so the banner picks up the new redemption date and
            // the chosen gift name.
            await SetupData(true);
        }
    }

    [RelayCommand]
    private async Task ShowMyProductsAsync()
    {
        // Pending orders have no purchase, so the products page only opens for a purchased
        // vehicle.
        var vehicleId = _currentVehicle?.Purchase?.VehicleId;
        if (vehicleId != null)
        {
            await NavigationService.NavigateToAsync<MyProductsViewModel, Guid>(vehicleId.Value);
        }
    }

    [RelayCommand]
    private async Task ShowSupportAsync()
    {
        await NavigationService.NavigateToAsync<SupportViewModel>();
    }

    [RelayCommand]
    private async Task NavigateToSearchAsync()
    {
        await NavigationService.NavigateToAsync<SearchScanViewModel>();
    }

    [RelayCommand]
    private async Task NavigateToValuationsAsync()
    {
        var purchase = _currentVehicle?.Purchase;
        if (purchase != null)
        {
            await NavigationService.NavigateToAsync<ViewModels.ValuationsViewModel, Purchase>(purchase);
        }
    }

    [RelayCommand]
    private async Task NavigateToAutopartsAsync()
    {
        _analyticsService.LogAppEvent("ClickAutopartsDashboardBanner");
        // The URL is read from config on each tap rather than cached, then handed to the rewards
        // page as its parameter.
        var url = await _configService.GetStringAsync("autoparts_discount_url");
        await NavigationService.NavigateToAsync<RewardsViewModel, string>(url);
        _reviewService.IncrementInteraction();
    }

    [RelayCommand]
    private async Task NavigateToAppFeedbackAsync()
    {
        var url = await _configService.GetStringAsync("app_feedback_url");
        await NavigationService.OpenInternalBrowser(url);
    }

    [RelayCommand]
    private async Task NavigateToRewardsAsync()
    {
        await NavigationService.NavigateToAsync<RewardsViewModel>();
        _reviewService.IncrementInteraction();
    }

    [RelayCommand]
    private async Task RetryDashboard()
    {
        await SetupData(true);
    }

    public override async Task InitialiseAsync()
    {
        await base.InitialiseAsync();
        // Initial setup also allows the review prompt. Because of ConfigureAwait(false), the lines
        // after it may continue on a thread-pool thread.
        await SetupData(true, true).ConfigureAwait(false);
        _notificationService.RegisterForNotifications();
        // Gates the app feedback banner through the IsFeedbackRequested flag.
        IsFeedbackRequested = await _configService.GetBoolAsync("app_feedback_banner_enabled");
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        ShowNotificationIcon = BasePreferences.Get("IsLoggedInKey", false);
        HasConnection = IsConnected;
        // Paired with the unsubscribe in ViewDisappeared; each appear must be matched by a
        // disappear, or the handler is attached more than once.
        _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        _analyticsService.RefreshAnalyticsSettings();
        _analyticsService.LogScreenView("MyCar Tab");
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
        _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
    }

    public void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        // Only full internet access counts as connected; NetworkAccess values such as Local or
        // ConstrainedInternet give false.
        HasConnection = e.NetworkAccess == NetworkAccess.Internet;

        if (CurrentState == "Loading")
        {
            // Passes HasConnection as the refresh flag, so a live fetch is only requested once
            // internet is back. The task is not awaited because an event handler cannot return it.
            _ = SetupData(HasConnection);
        }
    }

    /// <summary>
    /// Loads the dashboard and routes to one of the screen states. Internet failures only clear
    /// HasConnection and leave CurrentState as it was, while other failures set "Error". Any
    /// exception, including one thrown inside HandleCurrentVehicle or SetupVehicleInfos, clears the
    /// greeting and shows the error state.
    /// </summary>
    private async Task SetupData(bool refresh = true, bool isInitialSetup = false)
    {
        try
        {
            if (_checkForUpdate)
            {
                var result = await _updateService.HandleAppUpdate();
                if (!result)
                {
                    return;
                }

                _checkForUpdate = false;
            }

            var result1 = await _gatewayService.GetDashboard(refresh);
            // Value is checked before Success, so a successful call with no payload is also
            // treated as a failure.
            if (result1.Value == null || !result1.Success)
            {
                if (result1.ErrorType == ApiErrorType.Internet)
                {
                    HasConnection = false;

                    // Returning here keeps CurrentState unchanged, so a first load that fails this
                    // way stays in "Loading" and the connectivity handler retries it.
                    return;
                }

                CurrentState = "Error";
                return;
            }

            var dashboardData = result1.Value;
            var purchases = dashboardData.Purchases;
            // For example, zero purchases and one pending order still count as having a vehicle,
            // and the dashboard shows that pending order.
            var atLeastOneVehicleExists = dashboardData.PendingOrders.Any() || purchases.Any();

            Greeting = "Hi ";
            // Name is null when the dashboard has no name object.
            Name = dashboardData.Name?.First;

            if (atLeastOneVehicleExists)
            {
                // Must run before HandleCurrentVehicle, which looks up the new VehicleInfos to
                // decide whether the servicing prompt has already been shown.
                SetupVehicleInfos(dashboardData);
                await HandleCurrentVehicle(dashboardData);
                CurrentState = "Success";
                if (isInitialSetup)
                {
                    // Runs only on the first load from InitialiseAsync, not on refreshes; 500 is
                    // passed through to the review service as given.
                    await _reviewService.HandleReviewPrompt(500);
                }
            }
            else
            {
                // A valid dashboard with neither purchases nor pending orders.
                CurrentState = "NoCars";
                _analyticsService.LogAppEvent("FetchUserNoOrders");
            }
        }
        catch (Exception e)
        {
            ShowNotificationIcon = false;
            Name = string.Empty;
            Greeting = string.Empty;
            CurrentState = "Error";
            _analyticsService.TrackException(e);
        }
    }

    /// <summary>
    /// Keeps the selected vehicle across refreshes when it still exists and swaps in its fresh
    /// Purchase object; otherwise it falls back to the first purchase, or the first pending order.
    /// It then sets up gift info for a pending order, or the cards and promo for a purchase, and
    /// switches between the two screens.
    /// </summary>
    private async Task HandleCurrentVehicle(DashboardData dashboardData)
    {
        var purchases = dashboardData.Purchases;

        if (_currentVehicle != null)
        {
            if (_currentVehicle.OrderType == CustomerApp.Enums.OrderType.Purchase)
            {
                if (purchases.Any(p => p.VehicleId == _currentVehicle.Purchase?.VehicleId))
                {
                    // SingleOrDefault throws if two purchases share a VehicleId; SetupData's catch
                    // then turns that into the error state.
                    _currentVehicle.Purchase = purchases.SingleOrDefault(x => x.VehicleId == _currentVehicle.Purchase?.VehicleId);
                }
                else
                {
                    // The selected purchase is gone from the new data, so a default is chosen
                    // below.
                    _currentVehicle = null;
                }
            }
            else if (_currentVehicle.OrderType == CustomerApp.Enums.OrderType.Pending && !dashboardData.PendingOrders.Any(p => p.SmoOrderId == _currentVehicle.PendingOrder?.SmoOrderId))
            {
                // The selected pending order is gone, for example after it became a purchase, so a
                // default is chosen below.
                _currentVehicle = null;
            }

        }

        if (_currentVehicle == null)
        {
            _currentVehicle = new CurrentVehicle();

            if (purchases.Any())
            {
                _currentVehicle.Purchase = purchases.First();
            }
            else if (dashboardData.PendingOrders.Any())
            {
                _currentVehicle.PendingOrder = dashboardData.PendingOrders.First();
            }
            else
            {
                CurrentState = "NoCars";
                _analyticsService.TrackException(new Exception("No pendingOrder or purchase exists"));
            }
        }

        if (_currentVehicle.OrderType == CustomerApp.Enums.OrderType.Pending)
        {
            // Only gift data depends on a pending order; none of the purchase cards are set up for
            // it.
            await SetupGiftInfo(dashboardData, _currentVehicle.PendingOrder);
        }
        else
        {
            var purchase = _currentVehicle.Purchase;
            await SetupVehicle(purchase, CancellationToken.None);
            // Runs in the background and is not awaited; its exceptions do not reach SetupData's
            // catch.
            Task.Run(() => SetupPromoData(dashboardData)).SafeFireAndForget();

            // The servicing prompt runs at most once per entry. HasBeenDisplayed is carried across
            // refreshes by SetupVehicleInfos, so refreshing does not prompt again.
            var vehicleInfo = VehicleInfos.FirstOrDefault(v => v.Id == purchase.VehicleId);
            if (vehicleInfo != null && !vehicleInfo.HasBeenDisplayed)
            {
                await SetupServicingPrompt(vehicleInfo);
                vehicleInfo.HasBeenDisplayed = true;
            }
        }

        ShowOrderType(_currentVehicle.OrderType);
    }

    /// <summary>
    /// Rebuilds the entry list with purchases first, in dashboard order, then pending orders. It
    /// then asks the view to scroll to the current vehicle. For example, with purchases A and B,
    /// pending order P and current vehicle B, the list is A, B, P and the event carries index 1.
    /// </summary>
    private void SetupVehicleInfos(DashboardData dashboardData)
    {
        var newlyCreatedVehicleInfos = new List<VehicleInfo>();

        if (dashboardData.Purchases.Any())
        {
            newlyCreatedVehicleInfos.AddRange(dashboardData.Purchases.Select(v => new VehicleInfo()
            {
                Id = v.VehicleId,
                DisplayRegistration = v.DisplayRegistration ?? string.Empty,
                Make = v.Details?.Make ?? string.Empty,
                Model = v.Details?.Model ?? string.Empty,
                SmoOrderId = v.OrderId,
                OrderType = CustomerApp.Enums.OrderType.Purchase
            }));

            // Copies HasBeenDisplayed from old entries with the same vehicle Id, so a shown
            // servicing prompt is not shown again after refresh. Pending entries never carry it
            // over.
            if (VehicleInfos.Count > 0)
            {
                foreach (var vehicleInfo in newlyCreatedVehicleInfos)
                {
                    var matchingVehicleInfo = VehicleInfos.FirstOrDefault(v => v.Id == vehicleInfo.Id);
                    if (matchingVehicleInfo != null)
                    {
                        vehicleInfo.HasBeenDisplayed = matchingVehicleInfo.HasBeenDisplayed;
                    }
                }
            }
        }

        if (dashboardData.PendingOrders.Any())
        {
            foreach (var pendingOrder in dashboardData.PendingOrders)
            {
                newlyCreatedVehicleInfos.Add(new VehicleInfo
                {
                    Id = Guid.Empty,
                    SmoOrderId = pendingOrder.SmoOrderId.Value,
                    DisplayRegistration = string.Empty,
                    Make = string.IsNullOrWhiteSpace(pendingOrder.OrderedVehicleDetails?.Make) ? string.Empty : pendingOrder.OrderedVehicleDetails.Make,
                    Model = string.IsNullOrWhiteSpace(pendingOrder.OrderedVehicleDetails?.Model) ? string.Empty : pendingOrder.OrderedVehicleDetails.Model,
                    OrderType = CustomerApp.Enums.OrderType.Pending
                });
            }
        }

        // Assigned as a new list rather than changed in place, so bound views get one property
        // change.
        VehicleInfos = newlyCreatedVehicleInfos;

        // Skipped on the first load while _currentVehicle is still null. The vehicle chosen then
        // is the first purchase or, with none, the first pending order, which is index 0 here
        // either way.
        if (_currentVehicle != null && VehicleInfos.Any())
        {
            VehicleInfo matchingVehicleInfo = null;
            if (_currentVehicle.OrderType == CustomerApp.Enums.OrderType.Pending)
            {
                matchingVehicleInfo =
                    VehicleInfos.FirstOrDefault(x => x.SmoOrderId == _currentVehicle.PendingOrder.SmoOrderId);
            }
            else
            {
                matchingVehicleInfo =
                    VehicleInfos.FirstOrDefault(x => x.Id == _currentVehicle.Purchase.VehicleId);
            }

            if (matchingVehicleInfo != null)
            {
                var indexOfDisplayedVehicle = VehicleInfos.IndexOf(matchingVehicleInfo);
                _weakEventManager.RaiseEvent(this, indexOfDisplayedVehicle, nameof(VehicleInfoScrollToEvent));
            }
        }
    }

    /// <summary>
    /// Runs every card setup for one purchase on the thread pool and waits for all of them. The
    /// autoparts and valuations lambdas discard their tasks, so WhenAll does not wait for those two
    /// to finish. The token only stops tasks that have not started: a cancelled token makes WhenAll
    /// throw, which is swallowed here. Any other exception goes to the caller.
    /// </summary>
    private async Task SetupVehicle(Purchase purchase, CancellationToken cancellationToken)
    {
        try
        {
            var mileage = Task.Run(() => SetupMileageData(purchase), cancellationToken);
            var finance = Task.Run(() => SetupFinanceData(purchase), cancellationToken);
            // The MOT card is the only one that gets the token passed inside, besides Task.Run.
            var mot = Task.Run(() => SetupMotData(purchase, cancellationToken), cancellationToken);
            var servicing = Task.Run(() => SetupServicingData(purchase), cancellationToken);
            var reminders = Task.Run(() => SetupRemindersData(purchase), cancellationToken);
            var autoParts = Task.Run(() => { _ = SetupAutoPartsData(); }, cancellationToken);
            var valuations = Task.Run(() => { _ = SetupValuations(purchase); }, cancellationToken);
            var products = Task.Run(() => SetupProducts(purchase), cancellationToken);
            var charge = Task.Run(() => SetupCharge(purchase), cancellationToken);

            await Task.WhenAll(mileage, finance, mot, servicing, reminders, autoParts, valuations, products, charge);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Only the first promotion is used. The card appears only after its image loads, and the promo
    /// view model is created once and reused on later refreshes.
    /// </summary>
    private async Task SetupPromoData(DashboardData dashboardData)
    {
        var promotions = dashboardData.Promotions;
        var currentPromo = promotions.FirstOrDefault();
        if (currentPromo != null)
        {
            var image = await _imageService.GetRemoteImage(currentPromo.ImageUrl);
            if (image != null)
            {
                PromoCardViewModel ??= new PromoCardViewModel(NavigationService, _analyticsService);

                PromoCardViewModel.SetupPromo(currentPromo, image);
                ShowPromoCard = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds the gift parameters for the given order with active options only. If the order has
    /// a gift entry, the banner follows the config flag and the gift counts as unclaimed until a
    /// redemption date exists. If it has no gift entry, only the banner is hidden; HasUnclaimedGift
    /// and SelectedGiftName keep their earlier values.
    /// </summary>
    private async Task SetupGiftInfo(DashboardData dashboardData, PendingOrder pendingOrder)
    {
        var giftSelection = dashboardData.GiftSelection;

        GiftParameters = new GiftSelectionParameters()
        {
            OrderId = pendingOrder.SmoOrderId,
            VehicleDetails = pendingOrder.OrderedVehicleDetails,
            GiftOptions = giftSelection?.Options?.Where(d => d.Active).ToList()
        };

        var giftOrder = giftSelection?.Orders?.FirstOrDefault(x => x.SmoOrderId == pendingOrder.SmoOrderId);
        if (giftOrder != null)
        {
            var giftMessagingEnabled = await _configService.GetBoolAsync("gift_selection_enabled");
            ShowGiftBanner = giftMessagingEnabled;
            HasUnclaimedGift = !giftOrder.RedemptionDate.HasValue;

            if (!HasUnclaimedGift)
            {
                // Looked up among active options only, so a redeemed gift whose option is no
                // longer active leaves the name null.
                SelectedGiftName = GiftParameters?.GiftOptions?.FirstOrDefault(g => g.Id == giftOrder.GiftSelectionItemId)?.Name;
            }
        }
        else
        {
            ShowGiftBanner = false;
        }
    }

    private async Task SetupAutoPartsData()
    {
        AutopartsCardText = await _configService.GetStringAsync("autoparts_banner_text");
    }

    /// <summary>
    /// The card needs both the config flag and the purchase's own flag. On failure, the exception
    /// is logged with the vehicle id and ShowValuationsCard keeps its previous value, which is true
    /// at start.
    /// </summary>
    private async Task SetupValuations(Purchase selectedPurchase)
    {
        try
        {
            var isValuationsEnabled = await _configService.GetBoolAsync("valuations_enabled");
            ShowValuationsCard = isValuationsEnabled && selectedPurchase.ShowValuationsCard;
        }
        catch (Exception e)
        {
            var properties = new Dictionary<string, string> { { "vehicleId", selectedPurchase.VehicleId.ToString() } };
            _analyticsService.TrackException(e, properties);
        }
    }

    public void Receive(UpdateDashboardMessage message)
    {
        //Show skele lens when coming back from making changes to SMO NotificationsPreferences
        if (message.Value)
        {
            CurrentState = "Loading";
        }

        // Not awaited; SetupData handles its own errors.
        _ = SetupData(message.Value);
    }

    /// <summary>
    /// Only asks the view to scroll to the entry for the given vehicle id; this method leaves
    /// _currentVehicle unchanged. Nothing happens if that vehicle is already current or has no
    /// entry.
    /// </summary>
    public void Receive(UpdateCurrentVehicleMessage message)
    {
        var newVehicleId = message.Value;

        if (_currentVehicle?.Purchase?.VehicleId == newVehicleId)
        {
            return;
        }

        var matchingVehicleInfo =
            VehicleInfos.FirstOrDefault(x => x.Id == newVehicleId);

        if (matchingVehicleInfo != null)
        {
            var indexOfDisplayedVehicle = VehicleInfos.IndexOf(matchingVehicleInfo);
            _weakEventManager.RaiseEvent(this, indexOfDisplayedVehicle, nameof(VehicleInfoScrollToEvent));
        }
    }

    /// <summary>
    /// This and the card setups below create their child view model once, on first use, and reuse
    /// it for later vehicles, so each Setup call must fully overwrite the previous vehicle's data.
    /// </summary>
    private async Task SetupCharge(Purchase selectedPurchase)
    {
        MyChargingCardViewModel ??= new MyChargingCardViewModel(NavigationService, BasePreferences, _chargeService);
        await MyChargingCardViewModel.SetupCard(selectedPurchase);
    }

    private void SetupMileageData(Purchase selectedPurchase)
    {
        MileageCardViewModel ??= new MileageCardViewModel(NavigationService);
        MileageCardViewModel.SetupMileage(selectedPurchase);
    }

    private void SetupFinanceData(Purchase selectedPurchase)
    {
        FinanceCardViewModel ??= new FinanceCardViewModel(NavigationService);
        FinanceCardViewModel.SetupCar(selectedPurchase);
    }

    private void SetupServicingData(Purchase selectedPurchase)
    {
        ServicingCardViewModel ??= new ServicingCardViewModel(NavigationService, _gatewayService, _configService);
        ServicingCardViewModel.SetupServicing(selectedPurchase);
    }

    private void SetupMotData(Purchase vehicle, CancellationToken cancellationToken)
    {
        MotCardViewModel ??= new MotCardViewModel(NavigationService, _gatewayService, _configService);
        MotCardViewModel.SetupMot(vehicle, cancellationToken);
    }

    /// <summary>
    /// Shows the confirm-service popup for the first booking flagged ShowPrompt. A preference key
    /// made from the booking id and registration suppresses it for good. That key is set when the
    /// user says not serviced, or says serviced and then saves a service record. Ignore and a
    /// cancelled record leave it unset, so the prompt can appear again later.
    /// </summary>
    private async Task SetupServicingPrompt(VehicleInfo vehicleInfo)
    {
        var purchase = await _gatewayService.GetVehiclePurchase(vehicleInfo.Id, refresh: false);
        // The purchase supplies the VehicleId for the service record; without it no prompt is
        // shown.
        if (purchase == null) return;

        var bookings = _gatewayService.GetServiceBookings(vehicleInfo.DisplayRegistration);
        var bookingsShowPrompt = bookings.FirstOrDefault(b => b.ShowPrompt == true);
        if (bookingsShowPrompt != null)
        {
            var preferences = Resolver.Resolve<IPreferences>();
            // For example, booking 7 on registration XY1 uses the key "booking_7_XY1".
            if (preferences.Get($"booking_{bookingsShowPrompt.BookingId}_{bookingsShowPrompt.RegistrationNumber}", false))
                return;

            var response = await NavigationService.NavigateToPopupAsync<ConfirmServicePopupViewModel, Booking, ConfirmService>(bookingsShowPrompt);
            switch (response)
            {
                case ConfirmService.Serviced:
                    var serviceModel = new AddAService
                    {
                        VehicleId = purchase.VehicleId,
                        ServiceDate = bookingsShowPrompt.AppointmentDateTime,
                        ServiceType = AddServiceType.ConfirmService
                    };

                    var addServiceRecordResult = await NavigationService.NavigateToAsync<AddAServiceViewModel, AddAService, bool>(serviceModel);
                    // Only a saved record stops future prompts; backing out of the add-service
                    // page leaves the key unset.
                    if (addServiceRecordResult)
                        preferences.Set($"booking_{bookingsShowPrompt.BookingId}_{bookingsShowPrompt.RegistrationNumber}", true);
                    break;
                case ConfirmService.NotServiced:
                    preferences.Set($"booking_{bookingsShowPrompt.BookingId}_{bookingsShowPrompt.RegistrationNumber}", true);
                    break;
                case ConfirmService.Ignore:
                    break;
            }
        }
    }

    private void SetupRemindersData(Purchase selectedPurchase)
    {
        RemindersCardViewModel ??= new RemindersCardViewModel(NavigationService);
        RemindersCardViewModel.SetupReminders(selectedPurchase);
    }

    /// <summary>
    /// Hides the products card when there is no purchase. Products come from the purchase's add-on
    /// names, and up to three are shown. ActiveProductsCount counts add-ons, not matched products:
    /// with 5 add-ons it is 5 and the view-all button shows, while with 3 it does not.
    /// </summary>
    private void SetupProducts(Purchase selectedPurchase)
    {

        if (selectedPurchase == null)
        {
            ShouldShowProductsCard = false;
            return;
        }

        // Null when the purchase has no add-on list; GetProducts receives that null and the count
        // becomes 0.
        var vehicleAddOns = selectedPurchase.AddOns?.Select(x => x.Name).ToList();
        var allProducts = _productsService.GetProducts(vehicleAddOns);

        ActiveProductsCount = vehicleAddOns?.Count ?? 0;
        if (allProducts.Any())
        {
            ShouldShowProductsCard = true;
            MyProducts = allProducts.Take(3).ToList();
        }
        else
        {
            ShouldShowProductsCard = false;
        }

        ShowViewAllButton = ActiveProductsCount > 3;

        // Only set when a purchase exists; the early return above leaves it unchanged.
        ShowAutopartsCard = selectedPurchase.ShowAutopartsCard;
    }

    /// <summary>
    /// Always leaves exactly one of the purchase and pending screens visible.
    /// </summary>
    private void ShowOrderType(OrderType orderType)
    {
        if (orderType == CustomerApp.Enums.OrderType.Pending)
        {
            ShowPurchaseScreen = false;
            ShowPendingScreen = true;
            return;
        }

        ShowPurchaseScreen = true;
        ShowPendingScreen = false;
    }

    /// <summary>
    /// Switches the shown vehicle to the entry at index, which must be within VehicleInfos. Each
    /// call cancels the previous one. Purchases wait 200 ms first, so a run of quick swipes only
    /// loads the last vehicle. Pending orders load at once and hide the skeleton before their gift
    /// info loads. The skeleton is hidden at the end only if no newer call took over, and that
    /// newer call then handles it.
    /// </summary>
    [SuppressMessage("ReSharper", "MethodHasAsyncOverload")]
    public async Task SetSelectedVehicleInfo(int index)
    {
        var newCts = new CancellationTokenSource();
        // Swaps in the new source atomically and cancels the old one, so a concurrent earlier call
        // sees cancellation at its next check.
        Interlocked.Exchange(ref _cancellationTokenSource, newCts)?.Cancel();

        // Property changes that drive the UI are posted to the main thread, since code after
        // ConfigureAwait(false) may not run there.
        MainThread.BeginInvokeOnMainThread(() => IsSkeletonLoaderVisible = true);
        var vehicleInfo = VehicleInfos[index];
        // Called before the delay, so the right screen appears straight away while data loads.
        ShowOrderType(vehicleInfo.OrderType);

        try
        {
            await Task.Delay(vehicleInfo.OrderType == CustomerApp.Enums.OrderType.Pending ? 0 : 200, _cancellationTokenSource.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        if (_cancellationTokenSource.IsCancellationRequested)
        {
            return;
        }

        if (vehicleInfo.OrderType == CustomerApp.Enums.OrderType.Pending)
        {
            MainThread.BeginInvokeOnMainThread(() => IsSkeletonLoaderVisible = false);
        }

        await ChangeDisplayVehicle(vehicleInfo, _cancellationTokenSource.Token).ConfigureAwait(false);

        if (_cancellationTokenSource.IsCancellationRequested)
        {
            return;
        }

        MainThread.BeginInvokeOnMainThread(() => IsSkeletonLoaderVisible = false);
    }

    /// <summary>
    /// Replaces the current vehicle's data with the selected entry, holding the semaphore so only
    /// one switch runs at a time. It does nothing if the entry is already current or no current
    /// vehicle exists. Cancellation ends it quietly, and other exceptions are logged. The finally
    /// block always marks the entry displayed, sets IsCurrentVehicleLoaded and releases the
    /// semaphore only if it was taken.
    /// </summary>
    private async Task ChangeDisplayVehicle(VehicleInfo selectedVehicleInfo, CancellationToken cancellationToken)
    {
        IsCurrentVehicleLoaded = false;
        var hasSemaphore = false;
        try
        {
            // Can be cancelled while waiting; hasSemaphore stays false then, so finally does not
            // release a slot it never took.
            await _semaphore.WaitAsync(cancellationToken);
            hasSemaphore = true;
            cancellationToken.ThrowIfCancellationRequested();
            if (selectedVehicleInfo == null || _currentVehicle == null)
            {
                //Do nothing
            }
            else if (selectedVehicleInfo.OrderType == CustomerApp.Enums.OrderType.Pending)
            {
                //First check it isn't the same
                if (selectedVehicleInfo.SmoOrderId != _currentVehicle.PendingOrder?.SmoOrderId)
                {
                    // Uses the dashboard without refresh to find the selected order's details; if
                    // that order is missing, nothing changes.
                    var dashboard = await _gatewayService.GetDashboard(refresh: false);
                    if (dashboard.Value != null)
                    {
                        var pendingOrder = dashboard.Value.PendingOrders.FirstOrDefault(x => x.SmoOrderId == selectedVehicleInfo.SmoOrderId);
                        if (pendingOrder != null)
                        {
                            _currentVehicle.PendingOrder = pendingOrder;
                            await SetupGiftInfo(dashboard.Value, _currentVehicle.PendingOrder);
                        }
                    }
                }
            }
            else
            {
                //First check it isn't the same
                if (selectedVehicleInfo.Id != _currentVehicle.Purchase?.VehicleId)
                {
                    var purchase = await _gatewayService.GetVehiclePurchase(selectedVehicleInfo.Id, refresh: false);
                    if (purchase != null)
                    {
                        // Checked before changing _currentVehicle, so a switch cancelled during
                        // the fetch leaves the previous vehicle in place.
                        cancellationToken.ThrowIfCancellationRequested();
                        _currentVehicle.Purchase = purchase;
                        await SetupVehicle(_currentVehicle.Purchase, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                        if (!selectedVehicleInfo.HasBeenDisplayed)
                        {
                            //Define this as a fire and forget task since we can let this run on the background
                            var _ = Task.Run(async () =>
                            {
                                try
                                {
                                    // The 2 second delay uses the same token, so moving to another
                                    // vehicle within that time drops the prompt. The prompt runs
                                    // after the semaphore has been released.
                                    await Task.Delay(2000, cancellationToken);
                                    await SetupServicingPrompt(selectedVehicleInfo);
                                }
                                catch (OperationCanceledException)
                                {
                                }
                            }, cancellationToken);
                        }
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            _analyticsService.TrackException(e);
        }
        finally
        {
            // Also set on cancellation or failure, so a later visit to this entry skips the
            // servicing prompt.
            selectedVehicleInfo.HasBeenDisplayed = true;
            IsCurrentVehicleLoaded = true;
            if (hasSemaphore)
            {
                _semaphore.Release();
            }
        }
    }

    [RelayCommand]
    private async Task ShowProduct(object productObject)
    {
        // Needs a current purchase with servicing data. Otherwise, or for a product type not
        // handled below, nothing opens.
        if (productObject is Product p)
        {
            var productType = p.ProductType;
            var vehicleId = _currentVehicle?.Purchase?.VehicleId;

            if (vehicleId != null)
            {
                var purchase = await _gatewayService.GetVehiclePurchase(vehicleId.Value, refresh: false);

                if (purchase?.Servicing != null)
                {
                    // A service plan is recognised by this exact add-on name, and its purchase
                    // date and the active-plan flag come from it.
                    var serviceplan = purchase.AddOns?.FirstOrDefault(d => d.Name == "Service-Plan");
                    var booking = _gatewayService.GetServiceBookings(purchase.DisplayRegistration).FirstOrDefault();
                    // Built for every product, though only the service plan page uses it. Booking
                    // is offered only when the config flag is on and the registration has no
                    // existing booking.
                    var servicingPlanParameters = new ServicingPlanParameters
                    {
                        ServicingDueDate = purchase.Servicing.DueDate,
                        ServicePlanPurchaseDate = serviceplan?.PurchaseDate,
                        VehicleInfo = new VehicleInfo
                            { Id = purchase.VehicleId, Make = purchase.Details.Make, Model = purchase.Details.Model, DisplayRegistration = purchase.DisplayRegistration },
                        HasActiveServicePlan = serviceplan != null,
                        ServiceBookingEnabled = await _configService.GetBoolAsync("book_service_enabled") && booking == null
                    };

                    switch (productType)
                    {
                        case ProductType.DranoroSupport:
                            await NavigationService.NavigateToAsync<DranoroViewModel, Guid?>(purchase.VehicleId);
                            break;
                        case ProductType.ServicePlan:
                            await NavigationService.NavigateToAsync<MyServicePlanViewModel, ServicingPlanParameters>(servicingPlanParameters);
                            break;
                        case ProductType.AutocareWarranty:
                            await NavigationService.NavigateToAsync<AutocareWarrantyViewModel, Purchase>(purchase);
                            break;
                        case ProductType.AftercareWarranty:
                            await NavigationService.NavigateToAsync<AftercareWarrantyViewModel, Purchase>(purchase);
                            break;
                        case ProductType.VehicleShortfallInsurance:
                            await NavigationService.NavigateToAsync<MyVehicleShortfallInsuranceViewModel, Purchase>(purchase);
                            break;
                        case ProductType.ProtectCarCare:
                            await NavigationService.NavigateToAsync<MyProtectPlanViewModel, Purchase>(purchase);
                            break;
                        case ProductType.Tracker:
                            await NavigationService.NavigateToAsync<MyTrackerViewModel, Purchase>(purchase);
                            break;
                    }
                }
            }
        }
    }
}
