// Contract of NavigationService, read off its implementation's public members.
using CustomerApp.Enums;
using CustomerApp.ViewModels;

namespace CustomerApp.Services.NavigationService;

public interface INavigationService
{
    Task PopAsync();
    Task PopToRootAsync();
    Task OpenExternalMaps(string postcode);
    Task NavigateToAsync<TViewModel>() where TViewModel : IViewModel;
    Task NavigateToAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : IViewModel<TParameter>;
    Task<TResult?> NavigateToAsync<TViewModel, TParameter, TResult>(TParameter parameter) where TViewModel : IViewModel<TParameter, TResult>;
    Task NavigateToModalAsync<TViewModel>() where TViewModel : IViewModel;
    Task NavigateToModalAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : IViewModel<TParameter>;
    Task<TResult?> NavigateToModalAsync<TViewModel, TParameter, TResult>(TParameter parameter) where TViewModel : IViewModel<TParameter, TResult>;
    Task<TResult?> NavigateToModalAsync<TViewModel, TResult>() where TViewModel : IViewModelResult<TResult>;
    Task NavigateToPopupAsync<TViewModel>() where TViewModel : IViewModel;
    Task NavigateToPopupAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : IViewModel<TParameter>;
    Task<TResult?> NavigateToPopupAsync<TViewModel, TParameter, TResult>(TParameter parameter) where TViewModel : IViewModel<TParameter, TResult>;
    Task<TResult?> NavigateToPopupAsync<TViewModel, TResult>() where TViewModel : IViewModelResult<TResult>;
    Task NavigateToViaMyCarAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : IViewModel<TParameter>;
    Task NavigateToViaMyCarAsync<TViewModel>() where TViewModel : IViewModel;
    Task OpenInternalBrowser(string url);
    Task OpenExternalBrowser(string url);
    Task<bool> PromptConfirmationAlert(string heading, string body, string confirm, string cancel);
    Task<bool> ShowConfirmationPopup(string heading, string? body = null, string acceptButtonText = "Confirm", ButtonState state = ButtonState.Success);
    Task ShowSuccessPopup(string heading, string body);
    Task ShowErrorPopup(string heading, string body);
    Task ShowWarningPopup(string heading, string body);
    Task ShowSnackbar(string heading, SnackbarType type = SnackbarType.Success, string? body = null, CancellationToken? token = default);
    void EnterApp();
    void ShowForcedAppUpdate();
    Task ClosePopupAsync();
    Task PopAllModalPages();
}
