/*
 * Registers each page and its view model with the dependency-injection container and records the
 * view-model-to-page pairing in ViewModelResolver. The three methods differ only in lifetimes:
 * both singleton, both transient, or a transient page over a singleton view model. Each returns
 * the collection so calls can be chained.
 */
using CustomerApp.Helpers;
using Microsoft.Extensions.DependencyInjection;

namespace CustomerApp.Extensions;
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddSingletonAndRegister<TView, TViewModel>(this IServiceCollection services)
    where TView : Page
    where TViewModel : class, System.ComponentModel.INotifyPropertyChanged
    {
        ViewModelResolver.Add(typeof(TViewModel), typeof(TView));
        return services
        .AddSingleton<TViewModel>()
        .AddSingleton<TView>();
    }

    public static IServiceCollection AddTransientAndRegister<TView, TViewModel>(this IServiceCollection services)
    where TView : Page
    where TViewModel : class, System.ComponentModel.INotifyPropertyChanged
    {
        ViewModelResolver.Add(typeof(TViewModel), typeof(TView));
        return services
        .AddTransient<TViewModel>()
        .AddTransient<TView>();
    }

    public static IServiceCollection AddPageTransientViewModelSingletonAndRegister<TView, TViewModel>(this IServiceCollection services)
    where TView : Page
    where TViewModel : class, System.ComponentModel.INotifyPropertyChanged
    {
        // Each resolve builds a new page, but all of them share one view model, so its state lasts
        // across visits.
        ViewModelResolver.Add(typeof(TViewModel), typeof(TView));
        return services
        .AddSingleton<TViewModel>()
        .AddTransient<TView>();
    }
}
