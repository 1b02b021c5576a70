// The view-model contracts that NavigationService and the pages use.
namespace CustomerApp.ViewModels;

public interface IViewModel
{
    Task InitialiseAsync();
    void ViewAppeared();
    void ViewDisappeared();
    bool ShowNotificationIcon { get; }
    Task<bool> HasUnreadNotifications();
    IAsyncRelayCommand ShowNotificationsCommand { get; }
}

public interface IViewModel<in TParameter> : IViewModel
{
    void Prepare(TParameter parameter);
}

public interface IViewModelResult<TResult> : IViewModel
{
    Task<TResult?> Result { get; }
}

public interface IViewModel<in TParameter, TResult> : IViewModel<TParameter>, IViewModelResult<TResult>
{
}
