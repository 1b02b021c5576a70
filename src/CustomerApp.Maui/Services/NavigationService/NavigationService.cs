/*
 * Routes the app's navigation requests to MAUI pages. It resolves the page for a view model type,
 * hands it any parameter through Prepare, and pushes it onto the selected tab's stack, the modal
 * stack or the Mopups popup stack, then starts the view model's InitialiseAsync in the background.
 * Requests for a few view model types switch tabs or rebuild the tabbar on MainTabbedPage instead
 * of pushing a page. A page already on top of the selected tab is reused rather than pushed again.
 * Result-returning overloads await the view model's Result after showing the page, so callers wait
 * until that task completes.
 */
using CustomerApp.Attributes;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using CustomerApp.Models;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.ViewModels;
using CustomerApp.Views;
using CustomerApp.Views.Popups;
using Microsoft.Maui.ApplicationModel;
using Mopups.Interfaces;
using Mopups.Pages;

namespace CustomerApp.Services.NavigationService;

public class NavigationService : INavigationService
{
    /// <summary>
    /// Holds popups and snackbars; ShowPopupPage, ClosePopupAsync and CloseAnyOpenSnackBar all act
    /// on its PopupStack.
    /// </summary>
    private readonly IPopupNavigation _popupNavigation;
    private readonly IAnalyticsService _analyticsService;
    
     /// <summary>
     /// Read afresh on each access, because MainPage is swapped at runtime (by the
     /// MainTabbedViewModel navigation and ShowForcedAppUpdate).
     /// </summary>
     private Application FormsApplication => Application.Current;
     /// <summary>
     /// Each ShowSnackbar call cancels this source and replaces it, which cuts short the
     /// three-second wait of any earlier snackbar call still using the old token.
     /// </summary>
     private CancellationTokenSource _snackBarCancellationTokenSource = new();
    
    public NavigationService(IPopupNavigation popupNavigation, IAnalyticsService analyticsService)
    {
        _popupNavigation = popupNavigation;
        _analyticsService = analyticsService;
    }

    /// <summary>
    /// Pops from the topmost modal when one is open, otherwise from the selected tab's stack; with
    /// no modal and a MainPage that is not a TabbedPage, nothing happens.
    /// </summary>
    public async Task PopAsync()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var page = FormsApplication.MainPage;

            if (page!.Navigation.ModalStack.Any())
            {
                // The last entry of ModalStack is the topmost modal.
                var modalPage = FormsApplication.MainPage!.Navigation.ModalStack.LastOrDefault();

                switch (modalPage)
                {
                    // The popup-style modal plays its dismiss animation first, then falls through
                    // to PopModalAsync below.
                    case BaseModalPopupPage baseModalPopupPage:
                        await baseModalPopupPage.OnDisAppearingAnimation();
                        break;
                    // A wrapped modal with pushed pages pops inside itself and stays open; for
                    // example, a modal NavigationPage holding [A, B] loses B, while one holding
                    // only [A] is dismissed below.
                    case NavigationPage { Navigation.NavigationStack.Count: > 1 } nav:
                        await nav.Navigation.PopAsync();
                        return;
                }

                await page.Navigation.PopModalAsync();
            }
            else if (page is TabbedPage tp)
            {
                await tp.CurrentPage.Navigation.PopAsync();
            }
        });
    }

    public async Task PopToRootAsync()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var page = FormsApplication.MainPage;

            if (page!.Navigation.ModalStack.Any())
            {
                // Unwinds a wrapped modal to its root and keeps it open; a modal already at its
                // root, or not wrapped, is dismissed instead.
                if (FormsApplication.MainPage!.Navigation.ModalStack.LastOrDefault() is NavigationPage
                        { Navigation.NavigationStack.Count: > 1 } nav)
                {
                    await nav.Navigation.PopToRootAsync();
                    return;
                }

                await page.Navigation.PopModalAsync();
            }
            else if (page is TabbedPage tp)
            {
                await tp.CurrentPage.Navigation.PopToRootAsync();
            }
        });
    }

    public async Task OpenExternalMaps(string postcode)
    {
        var placeMark = new Placemark { PostalCode = postcode };
        await Map.Default.OpenAsync(placeMark);
    }

    /// <summary>
    /// Order matters: tab diversions are checked first, then reuse of the page on top of the
    /// selected tab, and only then is a new page resolved and pushed.
    /// </summary>
    public async Task NavigateToAsync<TViewModel>() where TViewModel : IViewModel
    {
        // Passing null means a LoginViewModel request never counts as a forced logout.
        if (await HandleTabbedViewModels<TViewModel, object>(null))
            return;

        if (HandleExistingPage<TViewModel>() is not null)
            return;

        var page = ResolvePage<TViewModel>();

        // This page replaces MainPage instead of being pushed, and ShowPage is skipped, so its
        // InitialiseAsync is not started here.
        if (typeof(TViewModel) == typeof(MainTabbedViewModel))
        {
            FormsApplication.MainPage = page;
            return;
        }

        await ShowPage(page, page.BindingContext as IViewModel).ConfigureAwait(false);
    }

    public async Task NavigateToAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : IViewModel<TParameter>
    {
        if (await HandleTabbedViewModels<TViewModel, TParameter>(parameter))
            return;

        // When the current page is reused, HandleExistingPage applies the parameter to its view
        // model.
        if (HandleExistingPage<TViewModel, TParameter>(parameter) is not null)
            return;

        var page = ResolvePage<TViewModel>();
        var viewModel = (IViewModel<TParameter>) page.BindingContext;

        // Prepare runs before ShowPage, so the parameter is in place before InitialiseAsync
        // starts.
        viewModel.Prepare(parameter);
        await ShowPage(page, viewModel).ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike the other NavigateToAsync overloads, tab diversions are not checked here.
    /// </summary>
    public async Task<TResult?> NavigateToAsync<TViewModel, TParameter, TResult>(
        TParameter parameter) where TViewModel : IViewModel<TParameter, TResult>
    {
        if (HandleExistingPage<TViewModel, TParameter>(parameter) is { } existingViewModel)
        {
            // The reused view model is returned as IViewModel and must also implement the result
            // interface for this cast to succeed.
            return await ((IViewModel<TParameter, TResult>) existingViewModel).Result;
        }

        var page = ResolvePage<TViewModel>();
        var viewModel = (IViewModel<TParameter, TResult>) page.BindingContext;
   
        viewModel.Prepare(parameter);
        await ShowPage(page, viewModel).ConfigureAwait(false);

        // Awaited only after the push, so this returns when the view model completes Result, not
        // when the page appears.
        return await viewModel.Result;
    }

    /// <summary>
    /// Pushes only when MainPage is MainTabbedPage and the selected tab does not already show a
    /// page of the same type; InitialiseAsync is still started when the push is skipped.
    /// </summary>
    private async Task ShowPage(Page page, IViewModel? viewModel)
    {
        var mainPage = FormsApplication.MainPage;

        if (mainPage is MainTabbedPage mtp && (mtp.CurrentPage as NavigationPage)?.CurrentPage?.GetType() != page.GetType())
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                NavigationPage.SetBackButtonTitle(page, string.Empty);
                await mtp.CurrentPage.Navigation.PushAsync(page);
            });
        }

        if (viewModel is not null)
        {
            // Not awaited, so navigation finishes without waiting for the view model to load, and
            // exceptions from InitialiseAsync do not reach the caller.
            Task.Run(viewModel.InitialiseAsync);
        }
    }

    public async Task NavigateToModalAsync<TViewModel>() where TViewModel : IViewModel
    {
        var page = ResolvePage<TViewModel>();

        await ShowModalPage(page, page.BindingContext as IViewModel);
    }

    public async Task NavigateToModalAsync<TViewModel, TParameter>(TParameter parameter)
        where TViewModel : IViewModel<TParameter>
    {
        var page = ResolvePage<TViewModel>();
        var viewModel = (IViewModel<TParameter>) page.BindingContext;

        viewModel.Prepare(parameter);

        await ShowModalPage(page, viewModel);
    }

    public async Task<TResult?> NavigateToModalAsync<TViewModel, TParameter, TResult>(
        TParameter parameter) where TViewModel : IViewModel<TParameter, TResult>
    {
        var page = ResolvePage<TViewModel>();
        var viewModel = (IViewModel<TParameter,TResult>) page.BindingContext;

        viewModel.Prepare(parameter);

        await ShowModalPage(page,viewModel);

        return await viewModel.Result;
    }

    public async Task<TResult?> NavigateToModalAsync<TViewModel, TResult>() where TViewModel : IViewModelResult<TResult>
    {
        var page = ResolvePage<TViewModel>();
        var viewModel = (IViewModelResult<TResult>)page.BindingContext;
        
        await ShowModalPage(page,viewModel);

        return await viewModel.Result;
    }

    /// <summary>
    /// When a modal is already open over the tabbed page and the bottom modal (FirstOrDefault) is a
    /// NavigationPage, the new page is pushed inside that modal's stack instead of opening another
    /// modal.
    /// </summary>
    private async Task ShowModalPage(Page page, IViewModel? viewModel)
    {
        var mainPage = FormsApplication.MainPage;
        if (FormsApplication.MainPage is MainTabbedPage { Navigation.ModalStack.Count: > 0 } mtp)
        {
            mainPage = mtp.Navigation.ModalStack.FirstOrDefault();

            if (mainPage is NavigationPage nav)
            {
                await MainThread.InvokeOnMainThreadAsync(async () => { await nav.PushAsync(page); });

                if (viewModel is not null)
                {
                    Task.Run(viewModel.InitialiseAsync);
                }

                return;
            }
        }

        // Without the attribute the page is always wrapped in a NavigationPage; with it, wrapping
        // follows WrapInNavigationPage.
        if (FormsApplication.MainPage is MainTabbedPage mainTabbedPage)
        {
            var customAttribute =
                Attribute.GetCustomAttribute(page.GetType(), typeof(ModalPresentationAttribute)) as
                    ModalPresentationAttribute;

            if (customAttribute is not null)
            {
                if (customAttribute.WrapInNavigationPage)
                    page = new NavigationPage(page);
            }
            else
                page = new NavigationPage(page);

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await mainTabbedPage.Navigation.PushModalAsync(page);
            });

            // Only an unwrapped page can match here, since wrapping turns page into a
            // NavigationPage; the animation call is not awaited.
            if(page is BaseModalPopupPage modalPage)
                modalPage.OnAppearingAnimation();
        }
        else if (FormsApplication.MainPage is not null)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await FormsApplication.MainPage.Navigation.PushModalAsync(page);
            });
        }

        if (viewModel is not null)
        {
            Task.Run(viewModel.InitialiseAsync);
        }
    }

    /// <summary>
    /// If the resolved page is not a PopupPage, this overload and the parameter overload return
    /// silently, while the result overloads throw ArgumentException.
    /// </summary>
    public async Task NavigateToPopupAsync<TViewModel>() where TViewModel : IViewModel
    {
        var page = ResolvePage<TViewModel>();

        if (page is PopupPage popupPage)
            await ShowPopupPage(popupPage, page.BindingContext as IViewModel);
    }

    public async Task NavigateToPopupAsync<TViewModel, TParameter>(TParameter parameter)
        where TViewModel : IViewModel<TParameter>
    {
        var page = ResolvePage<TViewModel>();

        if (page is PopupPage popupPage)
        {
            var viewModel = (IViewModel<TParameter>) page.BindingContext;
            viewModel.Prepare(parameter);
            
            await ShowPopupPage(popupPage, viewModel);
        }
    }

    public async Task<TResult?> NavigateToPopupAsync<TViewModel, TParameter, TResult>(
        TParameter parameter)
        where TViewModel : IViewModel<TParameter, TResult>
    {
        var page = ResolvePage<TViewModel>();

        if (page is PopupPage popupPage)
        {
            var viewModel = (IViewModel<TParameter, TResult>) popupPage.BindingContext;

            viewModel.Prepare(parameter);

            await ShowPopupPage(popupPage, viewModel);
            // Returns when the popup's view model completes its Result, typically after the user
            // responds.
            return await viewModel.Result;
        }

        throw new ArgumentException("Page is not a popup page");
    }

    public async Task<TResult?> NavigateToPopupAsync<TViewModel, TResult>() where TViewModel : IViewModelResult<TResult>
    {
        var page = ResolvePage<TViewModel>();

        if (page is PopupPage popupPage)
        {
            var viewModel = (IViewModelResult<TResult>) popupPage.BindingContext;
            
            await ShowPopupPage(popupPage, viewModel);
            return await viewModel.Result;
        }

        throw new ArgumentException("Page is not a popup page");
    }

    /// <summary>
    /// Switches to the first tab, then reuses or pushes the page there like NavigateToAsync; tab
    /// diversions are not checked.
    /// </summary>
    public async Task NavigateToViaMyCarAsync<TViewModel, TParameter>(TParameter parameter)
        where TViewModel : IViewModel<TParameter>
    {
        // BeginInvokeOnMainThread only queues the tab switch, so the steps below do not wait for
        // it.
        MainThread.BeginInvokeOnMainThread(MakeMyCarPageMainActivePage<TViewModel, TParameter>);

        if (HandleExistingPage<TViewModel, TParameter>(parameter) is not null)
            return;

        var page = ResolvePage<TViewModel>();
        var viewModel = (IViewModel<TParameter>) page.BindingContext;

        viewModel.Prepare(parameter);

        await ShowPage(page, viewModel).ConfigureAwait(false);
    }

    public async Task NavigateToViaMyCarAsync<TViewModel>() where TViewModel : IViewModel
    {
        MainThread.BeginInvokeOnMainThread(MakeMyCarPageMainActivePage<TViewModel>);

        if (HandleExistingPage<TViewModel>() is not null)
            return;

        var page = ResolvePage<TViewModel>();
        var viewModel = page.BindingContext as IViewModel;

        await ShowPage(page, viewModel).ConfigureAwait(false);
    }

    private async Task ShowPopupPage(PopupPage page, IViewModel? viewModel)
    {
        // A popup of the same type already on top is not pushed again, and InitialiseAsync is not
        // started for the new view model in that case.
        if (_popupNavigation.PopupStack.LastOrDefault()?.GetType() == page.GetType())
            return;

        // An open snackbar is removed before the new popup is pushed.
        await CloseAnyOpenSnackBar().ConfigureAwait(false);

        // The lambda is a plain action, so PushAsync's task is not awaited and this returns once
        // the push has been started on the main thread.
        await MainThread.InvokeOnMainThreadAsync(() => { _popupNavigation.PushAsync(page); });

        if (viewModel is not null)
        {
            Task.Run(viewModel.InitialiseAsync);
        }
    }

    public async Task OpenInternalBrowser(string url)
    {
        // The URL is passed through ServerAddress first; a result that is not an absolute URI
        // makes the Uri constructor throw, which is not caught here.
        var uri = new Uri(LoggingHttpClientHandler.ServerAddress(url));
        var options = new BrowserLaunchOptions
        {
            PreferredToolbarColor = ResourceHelper.Get<Color>("Primary"),
            LaunchMode = BrowserLaunchMode.SystemPreferred
        };

        await Browser.Default.OpenAsync(uri.AbsoluteUri, options);
    }

    public async Task OpenExternalBrowser(string url)
    {
        try
        {
            var uri = new Uri(LoggingHttpClientHandler.ServerAddress(url));

            await Launcher.OpenAsync(uri);
        }
        catch (Exception ex)
        {
            // Failures, including a bad URI, are reported to analytics and swallowed, so the
            // caller sees normal completion.
            _analyticsService.TrackException(ex);
        }
    }

    public async Task<bool> PromptConfirmationAlert(string heading, string body, string confirm, string cancel)
    {
        // DisplayAlert returns true when the confirm button is tapped and false for cancel.
        return await FormsApplication.MainPage!.DisplayAlert(heading, body, confirm, cancel);
    }

    public async Task<bool> ShowConfirmationPopup(string heading, string? body = null, string confirm = "Confirm",
        ButtonState state = ButtonState.Success)
    {
        // Goes through the popup path, so this throws ArgumentException if ConfirmationViewModel's
        // page is not a PopupPage.
        var result = await NavigateToPopupAsync<ConfirmationViewModel, ConfirmationMessage, bool>(
            new ConfirmationMessage(heading, body, confirm, state));
        return result;
    }

    public async Task ShowSuccessPopup(string heading, string body)
    {
        await NavigateToPopupAsync<AlertPopupViewModel, Message>(new Message(heading, body, PopupType.Success,
            true));
    }

    public async Task ShowErrorPopup(string heading, string body)
    {
        await NavigateToPopupAsync<AlertPopupViewModel, Message>(new Message(heading, body, PopupType.Error, true));
    }

    public async Task ShowWarningPopup(string heading, string body)
    {
        await NavigateToPopupAsync<AlertPopupViewModel, Message>(
            new Message(heading, body, PopupType.Warning, true));
    }

    /// <summary>
    /// A caller-supplied token governs the wait instead of the shared source, so a later snackbar
    /// cannot shorten that one; the default is null, which selects the shared token.
    /// </summary>
    public async Task ShowSnackbar(string heading, SnackbarType type = SnackbarType.Success, string? body = null,
        CancellationToken? token = default)
    {
       
        _snackBarCancellationTokenSource.Cancel();
        _snackBarCancellationTokenSource = new CancellationTokenSource();
        token ??= _snackBarCancellationTokenSource.Token;
        
        var parameters = new SnackbarParameters
        {
            Heading = heading,
            Body = body,
            Type = type
        };
        
        var snackBarPopupPage = ResolvePage<SnackbarViewModel>() as PopupPage;
        var viewModel = snackBarPopupPage!.BindingContext as SnackbarViewModel;

        viewModel!.Prepare(parameters);
        
        // Closing first also keeps ShowPopupPage's same-type check from skipping the new snackbar
        // when one is already on top.
        await CloseAnyOpenSnackBar().ConfigureAwait(false);
        await ShowPopupPage(snackBarPopupPage, viewModel);

        try
        {
            // Cancellation by a newer snackbar is swallowed, so the close below still runs.
            await Task.Delay(TimeSpan.FromSeconds(3), token.Value).ConfigureAwait(false);
        }
        catch (TaskCanceledException)
        {
            //Do nothing...
        }

        // Closes whichever snackbar is found on the stack at this point, which may be one opened
        // by a later call.
        await CloseAnyOpenSnackBar().ConfigureAwait(false);
    }

    public void EnterApp()
    {
        Resolver.Resolve<MainTabbedPage>().SetInitialStateFromTerms();
    }

    public void ShowForcedAppUpdate()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Queued on the main thread, so MainPage is replaced after this method returns.
            FormsApplication.MainPage = Resolver.Resolve<UpdateAppPage>();
        });
    }

    public async Task ClosePopupAsync()
    {
        // Pops the topmost popup, whatever its type.
        await MainThread.InvokeOnMainThreadAsync(() => _popupNavigation.PopAsync());
    }

    /// <summary>
    /// Only acts when MainPage is MainTabbedPage; any exception is sent to analytics and swallowed.
    /// </summary>
    public async Task PopAllModalPages()
    {
        try
        {
            if (FormsApplication.MainPage is MainTabbedPage mtp)
            {
                // Copied to a list because each PopModalAsync changes ModalStack; every iteration
                // pops the current top modal, so one pop runs for each modal present at the start.
                var navStackItems = mtp.Navigation.ModalStack.ToList();

                foreach (var navStackItem in navStackItems)
                {
                    await navStackItem.Navigation.PopModalAsync();
                }
            }
        }
        catch (Exception e)
        {
            _analyticsService.TrackException(e);
        }
    }

    private async Task CloseAnyOpenSnackBar()
    {
        // The predicate finds a snackbar anywhere on the stack, while ClosePopupAsync pops the
        // topmost popup.
        if (_popupNavigation.PopupStack.LastOrDefault(p => p is SnackbarPopup) != null) 
            await ClosePopupAsync();
    }

    /// <summary>
    /// Uses exact type equality, so subclasses of these view models are not diverted; true tells
    /// the caller to stop. For example, RewardsViewModel selects the tab whose root is a
    /// RewardsPage and prepares that page's view model with the parameter.
    /// </summary>
    private async ValueTask<bool> HandleTabbedViewModels<TViewModel, TParameter>(TParameter parameter)
    {
        var hasBeenHandled = false;
        
        if (typeof(TViewModel) == typeof(MyCarViewModel))
        {
            GoToMainPage();
            hasBeenHandled = true;
        }

        if (typeof(TViewModel) == typeof(LoginViewModel))
        {
            // Only a boxed bool true counts as a forced logout; null or any other value gives
            // false.
            await GoToLoginPage(parameter is true);
            hasBeenHandled = true;
        }

        if (typeof(TViewModel) == typeof(RewardsViewModel))
        {
            GoToTabPage<RewardsPage, TParameter>(parameter);
            hasBeenHandled = true;
        }

        if (typeof(TViewModel) == typeof(SearchScanViewModel))
        {
            GoToTabPage<SearchScanPage, TParameter>(parameter);
            hasBeenHandled = true;
        }

        if (typeof(TViewModel) == typeof(BranchesViewModel))
        {
            GoToTabPage<BranchesPage, TParameter>(parameter);
            hasBeenHandled = true;
        }
        
        return hasBeenHandled;
    }

    /// <summary>
    /// Compares the exact type of the page on top of the selected tab's NavigationPage; on a match
    /// the parameter is applied (skipped when null), InitialiseAsync runs again and the view model
    /// is returned.
    /// </summary>
    private IViewModel? HandleExistingPage<TViewModel, TParameter>(TParameter? parameter)
    {
        var pageType = ViewModelResolver.GetViewType(typeof(TViewModel));

        if (FormsApplication.MainPage is MainTabbedPage)
        {
            var currentPage = (FormsApplication.MainPage as MainTabbedPage)!.CurrentPage;

            if ((currentPage as NavigationPage)?.CurrentPage is { } page && page.GetType() == pageType)
            {
                // The existing view model must implement IViewModel<TParameter>, or this cast
                // throws.
                var existingViewModel = (IViewModel<TParameter>) page.BindingContext;

                if(parameter is not null)
                    existingViewModel.Prepare(parameter);
                
                Task.Run(existingViewModel.InitialiseAsync);
                
                return existingViewModel;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Same check as the parameter overload, with early returns and no Prepare.
    /// </summary>
    private IViewModel? HandleExistingPage<TViewModel>()
    {
        var pageType = ViewModelResolver.GetViewType(typeof(TViewModel));

        if (FormsApplication.MainPage is not MainTabbedPage mtp)
            return null;

        var page = (mtp.CurrentPage as NavigationPage)?.CurrentPage;

        if (page is null || page.GetType() != pageType)
            return null;

        var existingViewModel = (IViewModel) page.BindingContext;

        Task.Run(existingViewModel.InitialiseAsync);
        return existingViewModel;
    }

    private static void GoToMainPage() => 
        Resolver.Resolve<MainTabbedPage>().SetLoggedInTabbar();

    /// <summary>
    /// Popups are removed without animation and only the topmost modal is popped, on the main
    /// thread, before the tabbar is rebuilt in its logged-out state around the prepared login page.
    /// </summary>
    private async Task GoToLoginPage(bool isForcedLogout)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (_popupNavigation.PopupStack.Any()) 
                await _popupNavigation.PopAllAsync(false);

            if (FormsApplication.MainPage!.Navigation.ModalStack.Any())
                await FormsApplication.MainPage!.Navigation.PopModalAsync(false);
        });

        var mainTabbedPage = Resolver.Resolve<MainTabbedPage>();
        var loginPage = Resolver.Resolve<LoginPage>();
        (loginPage.BindingContext as LoginViewModel)?.Prepare(isForcedLogout);
        mainTabbedPage.SetLoggedOutTabbar(loginPage);
    }

    /// <summary>
    /// Uses the current tabbed MainPage if there is one, otherwise resolves a MainTabbedPage; every
    /// child is cast to NavigationPage, so a child of another type throws.
    /// </summary>
    private static void GoToTabPage<T, TParameter>(TParameter parameter) where T : BasePage
    {
        var mainTabbedPage = Application.Current!.MainPage as MainTabbedPage ?? Resolver.Resolve<MainTabbedPage>();
        var page = mainTabbedPage.Children.FirstOrDefault(p => ((NavigationPage) p).RootPage is T);

        var existingRootPage = (page as NavigationPage)?.RootPage;

        // Prepare runs only when a parameter is given and a matching tab exists; the tab selection
        // itself is queued on the main thread.
        if (parameter is not null && existingRootPage is not null)
        {
            var viewModel = (IViewModel<TParameter>)existingRootPage.BindingContext;
            viewModel.Prepare(parameter);
        }

        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (page is not null)
            {
                mainTabbedPage.CurrentPage = page;
            }
        });
    }

    /// <summary>
    /// Maps the view model type to its page type through ViewModelResolver and resolves it from
    /// Resolver; either failure throws the same ArgumentException.
    /// </summary>
    private Page ResolvePage<TViewModel>()
    {
        var pageType = ViewModelResolver.GetViewType(typeof(TViewModel));

        if (pageType is null)
            throw new ArgumentException("No page type for passed in Viewmodel");

        if (Resolver.Resolve(pageType) is not Page page)
            throw new ArgumentException("No page type for passed in Viewmodel");

        return page;
    }
    
    /// <summary>
    /// Selects the first child tab; a MainTabbedPage without children makes Children[0] throw.
    /// </summary>
    private void MakeMyCarPageMainActivePage<TViewModel, TParameter>() where TViewModel : IViewModel<TParameter>
    {
        if (FormsApplication.MainPage is MainTabbedPage mtp)
        {
            mtp.CurrentPage = mtp.Children[0];
        }
    }

    private void MakeMyCarPageMainActivePage<TViewModel>() where TViewModel : IViewModel
    {
        if (FormsApplication.MainPage is MainTabbedPage mtp)
        {
            mtp.CurrentPage = mtp.Children[0];
        }
    }
}
