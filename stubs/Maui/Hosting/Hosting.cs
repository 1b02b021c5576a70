// Stand-in for Microsoft.Maui.Hosting and Microsoft.Maui.Controls.Hosting: the app builder, its services, handler/font/image-source registrations.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Maui
{
    public interface IImageSourceService { }
    public interface IImageSourceService<in T> : IImageSourceService where T : IImageSource { }

    public interface IImageSourceServiceResult<out T> : IDisposable
    {
        T Value { get; }
        bool IsResolutionDependent { get; }
    }
}

namespace Microsoft.Maui.Hosting
{
    public interface IMauiHandlersCollection
    {
        IMauiHandlersCollection AddHandler(Type viewType, Type handlerType);
        IMauiHandlersCollection AddHandler<TType, THandler>() where THandler : IElementHandler;
    }

    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string alias = null);
    }

    public interface IImageSourceServiceCollection
    {
        IImageSourceServiceCollection AddService<TImageSource>(Func<IServiceProvider, IImageSourceService<TImageSource>> implementationFactory) where TImageSource : IImageSource;
    }

    sealed class Registrations : IMauiHandlersCollection, IFontCollection, IImageSourceServiceCollection
    {
        public readonly Dictionary<Type, Type> Handlers = new();
        public readonly Dictionary<string, string> Fonts = new();
        public readonly Dictionary<Type, Func<IServiceProvider, IImageSourceService>> ImageSources = new();

        public IMauiHandlersCollection AddHandler(Type viewType, Type handlerType) { Handlers[viewType] = handlerType; return this; }
        public IMauiHandlersCollection AddHandler<TType, THandler>() where THandler : IElementHandler => AddHandler(typeof(TType), typeof(THandler));
        public IFontCollection AddFont(string filename, string alias = null) { Fonts[alias ?? filename] = filename; return this; }
        public IImageSourceServiceCollection AddService<T>(Func<IServiceProvider, IImageSourceService<T>> factory) where T : IImageSource { ImageSources[typeof(T)] = factory; return this; }
    }

    public sealed class MauiAppBuilder
    {
        internal readonly Registrations Registrations = new();
        internal MauiAppBuilder() => Services.AddSingleton(Registrations);
        public IServiceCollection Services { get; } = new ServiceCollection();

        public MauiAppBuilder ConfigureMauiHandlers(Action<IMauiHandlersCollection> configureDelegate) { configureDelegate?.Invoke(Registrations); return this; }
        public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configureDelegate) { configureDelegate?.Invoke(Registrations); return this; }
        public MauiAppBuilder ConfigureImageSources(Action<IImageSourceServiceCollection> configureDelegate) { configureDelegate?.Invoke(Registrations); return this; }

        public MauiApp Build() => new MauiApp(Services.BuildServiceProvider());
    }

    public sealed class MauiApp : IDisposable
    {
        internal MauiApp(IServiceProvider services) => Services = services;
        public IServiceProvider Services { get; }
        public static MauiAppBuilder CreateBuilder(bool useDefaults = true) => new();

        public Type GetHandlerType(Type viewType)
        {
            var r = Services.GetRequiredService<Registrations>();
            for (var t = viewType; t != null; t = t.BaseType)
                if (r.Handlers.TryGetValue(t, out var h)) return h;
            return null;
        }

        public void Dispose() => (Services as IDisposable)?.Dispose();
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    using Microsoft.Maui.Hosting;

    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : class, IApplication
        {
            builder.Services.TryAddSingleton<IApplication, TApp>();
            return builder;
        }

        public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) => builder;
    }
}
