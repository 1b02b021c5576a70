// Stand-in for the Android side of .NET MAUI: MauiApplication, MauiAppCompatActivity, Platform, handlers and their platform views, image source services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) => Current = this;

        public static MauiApplication Current { get; private set; }
        public MauiApp MauiApp { get; private set; }
        public IServiceProvider Services => MauiApp?.Services;
        public IApplication Application { get; internal set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            MauiApp = CreateMauiApp();
            IPlatformApplication.Current = this;
            StandIn.Handlers.Create = CreateHandler;
            base.OnCreate();
        }

        IElementHandler CreateHandler(Element element)
        {
            var type = MauiApp.GetHandlerType(element.GetType());
            if (type == null) return null;
            var handler = ActivatorUtilities.CreateInstance(Services, type) as IElementHandler;
            handler?.SetVirtualView(element);
            return handler;
        }
    }

    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        bool _slept;

        Microsoft.Maui.Controls.Application App => Microsoft.Maui.Controls.Application.Current;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ApplicationModel.Platform.CurrentActivity = this;
            base.OnCreate(savedInstanceState);
            var platformApp = MauiApplication.Current;
            var app = platformApp.Services.GetRequiredService<IApplication>();
            platformApp.Application = app;
            ((Microsoft.Maui.Controls.Application)app).SendStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ApplicationModel.Platform.CurrentActivity = this;
            if (_slept) { _slept = false; App?.SendResume(); }
        }

        protected override void OnStop()
        {
            base.OnStop();
            _slept = true;
            App?.SendSleep();
        }

        public override void OnBackPressed()
        {
            var app = App;
            var modal = app?.Modals.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) app.MainPage.Navigation.PopModalAsync();
                return;
            }
            if (app?.MainPage?.SendBackButtonPressed() != true) base.OnBackPressed();
        }
    }

    public abstract class ImageSourceService : IImageSourceService
    {
        public abstract Task<IImageSourceServiceResult<Drawable>> GetDrawableAsync(IImageSource imageSource, Context context, CancellationToken cancellationToken = default);
    }

    public sealed class ImageSourceServiceResult : IImageSourceServiceResult<Drawable>
    {
        public ImageSourceServiceResult(Drawable drawable, Action dispose = null) { Value = drawable; _dispose = dispose; }
        readonly Action _dispose;
        public Drawable Value { get; }
        public bool IsResolutionDependent => false;
        public void Dispose() => _dispose?.Invoke();
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        public static Android.App.Activity CurrentActivity { get; internal set; }
        public static Context AppContext => Android.App.Application.Context;
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace Microsoft.Maui.Platform
{
    public class ContentViewGroup : Android.Views.ViewGroup
    {
        public ContentViewGroup(Context context) : base(context) { }
    }

    public class MauiWebView : Android.Webkit.WebView
    {
        public MauiWebView(WebViewHandler handler, Context context) : base(context) => Handler = handler;
        public WebViewHandler Handler { get; }
    }

    public class MauiWebViewClient : Android.Webkit.WebViewClient
    {
        public MauiWebViewClient(WebViewHandler handler) => Handler = handler;
        public WebViewHandler Handler { get; }
    }

    public static class ViewGroupExtensions
    {
        public static IEnumerable<T> GetChildrenOfType<T>(this Android.Views.ViewGroup viewGroup) where T : Android.Views.View
        {
            for (int i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = viewGroup.GetChildAt(i);
                if (child is T t) yield return t;
                if (child is Android.Views.ViewGroup g) foreach (var c in g.GetChildrenOfType<T>()) yield return c;
            }
        }
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android
{
    public static class ResourceManager
    {
        public static int GetDrawableId(Context context, string name)
        {
            name = System.IO.Path.GetFileNameWithoutExtension(name ?? string.Empty).ToLowerInvariant();
            var field = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetTypes().FirstOrDefault(t => t.FullName?.EndsWith(".Resource+Drawable") == true))
                .FirstOrDefault(t => t != null)?.GetField(name);
            return field?.GetValue(null) is int id ? id : 0;
        }
    }
}

namespace Microsoft.Maui.Handlers
{
    public class PropertyMapper<TVirtualView, TViewHandler>
    {
        internal readonly List<(string Key, Action<TViewHandler, TVirtualView> Action)> Mappings = new();

        public void AppendToMapping(string key, Action<TViewHandler, TVirtualView> method) => Mappings.Add((key, method));
    }

    public abstract class ViewHandler<TVirtualView, TPlatformView> : IViewHandler where TVirtualView : class, IView where TPlatformView : Android.Views.View
    {
        public TPlatformView PlatformView { get; private set; }
        public TVirtualView VirtualView { get; private set; }
        public Context Context => (Context)ApplicationModel.Platform.CurrentActivity ?? Android.App.Application.Context;
        object IElementHandler.PlatformView => PlatformView;
        IElement IElementHandler.VirtualView => VirtualView;

        protected abstract TPlatformView CreatePlatformView();
        protected virtual void ConnectHandler(TPlatformView platformView) { }
        protected virtual void DisconnectHandler(TPlatformView platformView) { }
        internal virtual void Map() { }

        public void SetVirtualView(IElement view)
        {
            VirtualView = (TVirtualView)view;
            if (PlatformView == null)
            {
                PlatformView = CreatePlatformView();
                ConnectHandler(PlatformView);
            }
            Map();
        }

        public void DisconnectHandler()
        {
            if (PlatformView != null) DisconnectHandler(PlatformView);
            PlatformView = null;
        }
    }

    public class EntryHandler : ViewHandler<IEntry, AppCompatEditText>
    {
        protected override AppCompatEditText CreatePlatformView() => new(Context);
    }

    public class EditorHandler : ViewHandler<IEditor, AppCompatEditText>
    {
        protected override AppCompatEditText CreatePlatformView() => new(Context);
    }

    public class BorderHandler : ViewHandler<IBorderView, ContentViewGroup>
    {
        protected override ContentViewGroup CreatePlatformView() => new(Context);
    }

    public interface IWebViewHandler : IViewHandler
    {
        new Android.Webkit.WebView PlatformView { get; }
        new IWebView VirtualView { get; }
    }

    public class WebViewHandler : ViewHandler<IWebView, Android.Webkit.WebView>, IWebViewHandler
    {
        public static PropertyMapper<IWebView, IWebViewHandler> Mapper { get; } = new();
        protected override Android.Webkit.WebView CreatePlatformView() => new MauiWebView(this, Context);
        Android.Webkit.WebView IWebViewHandler.PlatformView => PlatformView;
        IWebView IWebViewHandler.VirtualView => VirtualView;

        internal override void Map()
        {
            foreach (var (_, action) in Mapper.Mappings.ToList()) action(this, VirtualView);
        }
    }
}
