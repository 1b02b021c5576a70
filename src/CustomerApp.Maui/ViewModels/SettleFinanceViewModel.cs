/*
 * Records the date a vehicle's finance was settled and reports the outcome, as a bool, to whoever
 * opened the popup. Prepare stores the purchase. SubmitSettledFinance then validates the date,
 * checks connectivity and sends the order id with the date through the gateway.
 * ResultCompletionSource gets true only after a successful call, and closing, disappearing or
 * failing all complete it with false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Attributes;
using CustomerApp.Models.Dashboard;
using CustomerApp.Models.User;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.ReviewService;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;

namespace CustomerApp.ViewModels;

public partial class SettleFinanceViewModel : ViewModelFormBase<Purchase, bool>
{
    readonly IGatewayService _gatewayService;
    readonly IReviewService _reviewService;
    private Purchase _vehicle;

    [ObservableProperty]
    [RequiredDateInThePast(DateInFutureError = "The date is in the future, please select another.")]
    DateTime? _settledDate;

    public SettleFinanceViewModel(INavigationService navigationService, IGatewayService gatewayService,
        IPreferences preferences, IReviewService reviewService) : base(navigationService, preferences)
    {
        _gatewayService = gatewayService;
        _reviewService = reviewService;
    }

    public override void Prepare(Purchase vehicle)
    {
        _vehicle = vehicle;
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();

        // Dismissing the view any other way still completes the awaited result, with false, so the
        // caller is not left waiting.
        if (!ResultCompletionSource.Task.IsCompleted)
        {
            ResultCompletionSource.TrySetResult(false);
        }
    }

    [RelayCommand]
    async Task SubmitSettledFinance()
    {
        if (_vehicle == null)
        {
            return;
        }

        // Runs the attribute checks on SettledDate, and any error keeps the popup open for
        // correction.
        ValidateAllProperties();
        if (HasErrors)
        {
            return;
        }

        // When offline, the popup is closed first, which completes the result with false, and only
        // then is the connection error popup shown.
        if (!IsConnected)
        {
            await CloseTapped();
            await NavigationService.NavigateToPopupAsync<ConnectionErrorViewModel>();
            return;
        }

        var payload = new FinanceCompletePayload
        {
            SmoOrderId = _vehicle.OrderId,
            DateCompleted = SettledDate
        };

        var httpResponse = await _gatewayService.MarkFinanceComplete(payload);

        if (!httpResponse.Success)
        {
            ResultCompletionSource.TrySetResult(false);
            await CloseTapped();
            await NavigationService.ShowErrorPopup("Settle finance", "Sorry, we could not update your finance details at this time, please try again later.");
            return;
        }

        _reviewService.IncrementInteraction();
        // The result is set to true before closing, because CloseTapped completes any
        // still-pending result with false.
        ResultCompletionSource.TrySetResult(true);
        await CloseTapped();
    }

    [RelayCommand]
    async Task CloseTapped()
    {
        await NavigationService.ClosePopupAsync();

        if (!ResultCompletionSource.Task.IsCompleted)
        {
            ResultCompletionSource.TrySetResult(false);
        }
    }
}
