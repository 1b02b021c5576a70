/*
 * Repeats ViewModelBase's busy flag, title, notification-icon flag, connectivity check, lifecycle
 * hooks and notifications command, but on top of ObservableValidator so form view models can use
 * the toolkit's property validation. The generic variants add Prepare and a result
 * TaskCompletionSource whose Result is exposed only through the IViewModelResult<TResult>
 * interface.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.NotificationService;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System.Threading.Tasks;

namespace CustomerApp.ViewModels
{
    public abstract partial class ViewModelFormBase : ObservableValidator, IViewModel
    {
        protected readonly INavigationService NavigationService;
        protected readonly IPreferences BasePreferences;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsNotBusy))]
        private bool _isBusy;

        [ObservableProperty] private string? _title;

        public bool IsNotBusy => !IsBusy;
        /// <summary>
        /// A plain auto-property, unlike the observable one in ViewModelBase, so later assignments
        /// do not notify bindings.
        /// </summary>
        public bool ShowNotificationIcon { get; set; }
        /// <summary>
        /// Protected here, so unlike in ViewModelBase it cannot be read from outside the class
        /// hierarchy.
        /// </summary>
        protected bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        protected ViewModelFormBase(INavigationService navigationService, IPreferences preferences)
        {
            NavigationService = navigationService;
            BasePreferences = preferences;
            ShowNotificationIcon = preferences.Get("IsLoggedInKey", false);
        }
        
        public virtual Task InitialiseAsync() => Task.CompletedTask;
        public virtual void ViewAppeared(){}

        public async Task<bool> HasUnreadNotifications()
        {
            var notificationService = Resolver.Resolve<INotificationService>();
            return await notificationService.GetUnreadNotificationCount() > 0;
        }
        
        public virtual void ViewDisappeared(){}

        [RelayCommand]
        private async Task ShowNotifications()
        {
            await NavigationService.NavigateToModalAsync<NotificationsViewModel>();
        }
    }

    public abstract class ViewModelFormBase<TParameter> : ViewModelFormBase, IViewModel<TParameter>
    {
        protected ViewModelFormBase(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
        {
        }
        public virtual void Prepare(TParameter parameter){}
    }

    public abstract class ViewModelFormBase<TParameter, TResult> : ViewModelFormBase, IViewModel<TParameter, TResult>
    {
        /// <summary>
        /// Nothing in this class completes the source, and there is no ViewDisappeared override as
        /// in ViewModelBase&lt;TParameter, TResult&gt;. A subclass must therefore set a result for
        /// awaiters of Result to resume.
        /// </summary>
        public TaskCompletionSource<TResult?> ResultCompletionSource = new();

        protected ViewModelFormBase(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
        {
        }
        /// <summary>
        /// This is an explicit interface implementation, so callers reach Result only through an
        /// IViewModelResult&lt;TResult&gt; reference.
        /// </summary>
        Task<TResult?> IViewModelResult<TResult>.Result => ResultCompletionSource.Task;
        public virtual void Prepare(TParameter parameter){}
    }
    public abstract class ViewModelFormBaseResult<TResult> : ViewModelFormBase, IViewModelResult<TResult>
    {
        public TaskCompletionSource<TResult?> ResultCompletionSource = new();
        protected ViewModelFormBaseResult(INavigationService navigationService, IPreferences preferences) : base(navigationService, preferences)
        {
        }
        Task<TResult?> IViewModelResult<TResult>.Result => ResultCompletionSource.Task;
    }
}
