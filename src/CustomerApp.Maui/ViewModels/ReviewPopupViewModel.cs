/*
 * Shows a review prompt as a popup and hands the user's choice back to the caller through an
 * awaitable result. Each of the three commands logs its own analytics event, closes the popup and
 * then completes the result with Positive, Negative or Ignore. The caller awaiting Result
 * therefore resumes only after the popup has gone.
 */
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Enums;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.ReviewService;
using Microsoft.Maui.Storage;

namespace CustomerApp.ViewModels;

public sealed partial class ReviewPopupViewModel : ViewModelBase, IViewModelResult<ReviewResponse>
{
    private readonly IReviewService _reviewService;
    private readonly IAnalyticsService _analyticsService;
    /// <summary>
    /// Completed at most once, so the first command to finish decides the response and later taps
    /// cannot change it.
    /// </summary>
    private readonly TaskCompletionSource<ReviewResponse> _resultCompletionSource = new();

    public ReviewPopupViewModel(INavigationService navigationService,
        IPreferences preferences,
        IReviewService reviewService,
        IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _reviewService = reviewService;
        _analyticsService = analyticsService;
    }

    public Task<ReviewResponse> Result => _resultCompletionSource.Task;

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("CustomReviewPrompt");
    }

    [RelayCommand]
    private async Task PositiveClicked()
    {
        _analyticsService.LogAppEvent("ReviewPromptPositiveClick");

        await NavigationService.ClosePopupAsync();

        // A second tap made during the awaited close also reaches this point, and the completed
        // check lets it pass without replacing the first answer.
        if (!_resultCompletionSource.Task.IsCompleted)
        {
            _resultCompletionSource.TrySetResult(ReviewResponse.Positive);
        }
    }

    [RelayCommand]
    private async Task NegativeClicked()
    {
        _analyticsService.LogAppEvent("ReviewPromptNegativeClick");

        await NavigationService.ClosePopupAsync();

        if (!_resultCompletionSource.Task.IsCompleted)
        {
            _resultCompletionSource.TrySetResult(ReviewResponse.Negative);
        }
    }

    [RelayCommand]
    private async Task CloseTapped()
    {
        _analyticsService.LogAppEvent("ReviewPromptIgnoreClick");
        
        await NavigationService.ClosePopupAsync();

        if (!_resultCompletionSource.Task.IsCompleted)
        {
            _resultCompletionSource.TrySetResult(ReviewResponse.Ignore);
        }
    }
}
