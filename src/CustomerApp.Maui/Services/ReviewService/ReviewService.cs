// Counts the customer's completed interactions and, past the configured number, asks once for a review.
using CustomerApp.Constants;
using CustomerApp.Enums;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.UpdateService;
using CustomerApp.ViewModels;

namespace CustomerApp.Services.ReviewService;

public interface IReviewService
{
    void IncrementInteraction();
    Task HandleReviewPrompt(int delayMs);
}

public class ReviewService : IReviewService
{
    private const string InteractionsKey = "ReviewInteractions";
    private const string PromptedKey = "ReviewPromptShown";
    private readonly IPreferences _preferences;
    private readonly IConfigService _configService;
    private readonly INavigationService _navigationService;
    private readonly IUpdateService _updateService;

    public ReviewService(IPreferences preferences, IConfigService configService, INavigationService navigationService, IUpdateService updateService)
    {
        _preferences = preferences;
        _configService = configService;
        _navigationService = navigationService;
        _updateService = updateService;
    }

    public void IncrementInteraction() => _preferences.Set(InteractionsKey, _preferences.Get(InteractionsKey, 0) + 1);

    public async Task HandleReviewPrompt(int delayMs)
    {
        if (_preferences.Get(PromptedKey, false) || !await _configService.GetBoolAsync(ConfigConstants.ReviewsEnabledKey)
            || _preferences.Get(InteractionsKey, 0) < await _configService.GetNumberAsync(ConfigConstants.MinReviewInteractionsKey))
        {
            return;
        }

        await Task.Delay(delayMs);
        _preferences.Set(PromptedKey, true);
        var response = await _navigationService.NavigateToPopupAsync<ReviewPopupViewModel, ReviewResponse>();
        if (response == ReviewResponse.Positive)
        {
            await _updateService.LaunchAppStore();
        }
        else if (response == ReviewResponse.Negative)
        {
            await _navigationService.OpenInternalBrowser(await _configService.GetStringAsync(ConfigConstants.AppFeedbackUrlKey));
        }
    }
}
