/*
 * Gives page view models shared state and behaviour: a busy flag with its inverse, a title, a
 * notification-icon flag read from preferences at construction, a live connectivity check,
 * lifecycle hooks, and navigation to the notifications modal. The generic subclasses add a Prepare
 * entry point for a navigation parameter and a TaskCompletionSource through which the opening page
 * can await a result from this one.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.NotificationService;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using NetworkAccess = Microsoft.Maui.Networking.NetworkAccess;

namespace CustomerApp.ViewModels
{
    public abstract partial class ViewModelBase : ObservableObject, IViewModel
    {
        protected readonly INavigationService NavigationService;
        protected readonly IPreferences BasePreferences;
        /// <summary>
        /// Setting IsBusy also raises a change notification for IsNotBusy, so bindings to either
        /// property stay in step.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsNotBusy))]
        private bool _isBusy;

        [ObservableProperty] private string? _title;
        [ObservableProperty] private bool _showNotificationIcon;

        protected ViewModelBase(INavigationService navigationService, IPreferences preferences)
        {
            NavigationService = navigationService;
            BasePreferences = preferences;
            // Read once here. A later change to the stored login flag is not reflected until a new
            // view model is built.
            ShowNotificationIcon = preferences.Get("IsLoggedInKey", false);
        }

        public bool IsNotBusy => !IsBusy;
        /// <summary>
        /// Evaluated on each read, and only full Internet access counts as connected.
        /// </summary>
        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public virtual Task InitialiseAsync() => Task.CompletedTask;
        public virtual void ViewAppeared(){}

        public async Task<bool> HasUnreadNotifications()
        {
            // Resolves the service on each call instead of taking it through the constructor.
            // Returns true only when the unread count is above zero.
            var notificationService = Resolver.Resolve<INotificationService>();
            return await notificationService.GetUnreadNotificationCount() > 0;
        }
        
        public virtual void ViewDisappeared(){}

        [RelayCommand]
        private async Task ShowNotifications()
        {
            await NavigationService.NavigateToModalAsync<NotificationsViewModel>();
        }
        
        public async Task PromptGoBackAlert()
        {
            var promptResult = await NavigationService.PromptConfirmationAlert("Are you sure?",
                "All details entered up to this point will be lost, are you sure you want to exit?", "OK", "Cancel");

            // Only a confirmed prompt pops the page; choosing Cancel leaves the user on the
            // current page.
            if(promptResult)
                await NavigationService.PopAsync();
        }
    }
    
    public abstract class ViewModelBase<TParameter> : ViewModelBase, IViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);

        protected ViewModelBase(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
        {
        }
    }

    public abstract class ViewModelBaseResult<TResult> : ViewModelBase, IViewModelResult<TResult>
    {
        /// <summary>
        /// This field is public, and nothing in this class completes it. The subclass or its caller
        /// must set the value that awaiters of Result receive.
        /// </summary>
        public readonly TaskCompletionSource<TResult?> ResultCompletionSource = new();
        
        public Task<TResult?> Result => ResultCompletionSource.Task;

        protected ViewModelBaseResult(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
        {
        }
        
        public virtual void Prepare(TResult parameter){}
    }

    public abstract class ViewModelBase<TParameter, TResult> : ViewModelBase, IViewModel<TParameter, TResult>
    {
        protected readonly TaskCompletionSource<TResult?> ResultCompletionSource = new();

        protected ViewModelBase(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
        {
        }

        public Task<TResult?> Result => ResultCompletionSource.Task;
        
        public virtual void Prepare(TParameter parameter){}

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            var resultCompletionSource = ResultCompletionSource.Task;
            // If the page closes without producing a result, the awaiting caller gets default
            // instead of waiting indefinitely. TrySetResult does nothing if a result was already
            // set.
            if (resultCompletionSource is { IsCompleted: false, IsFaulted: false })
                ResultCompletionSource.TrySetResult(default);
        }
    }
}
