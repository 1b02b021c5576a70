/*
 * Sets up an Android WebView for a hybrid MAUI view: JavaScript and DOM storage are on, the view's
 * start and end script text runs as each page begins and finishes loading, and page script can
 * post strings back to the view. CreatePlatformView builds the native view and attaches a bridge
 * object, and also adds, once, a "WebViewClient" mapping to the shared Mapper that installs the
 * script-running client.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using WebView = Android.Webkit.WebView;

namespace CustomerApp.Handlers.HybridWevView;

public interface IHybridWebViewHandler
{
    WebView PlatformView { get; }
}

public sealed class HybridWebViewHandler : WebViewHandler, IHybridWebViewHandler
{
    protected override WebView CreatePlatformView()
    {
        var mauiWebView = new MauiWebView(this, Context)
        {
            LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent)
        };

        mauiWebView.Settings.JavaScriptEnabled = true;
        mauiWebView.Settings.DomStorageEnabled = true;
        mauiWebView.Settings.SetSupportMultipleWindows(true);

        // The flag is static because Mapper is shared by every handler; without it each new view
        // would append another copy of the mapping.
        if (!_webViewClientMapped)
        {
            _webViewClientMapped = true;
            Mapper.AppendToMapping("WebViewClient", (handler, _) =>
            {
                if (handler is HybridWebViewHandler hybridHandler)
                {
                    // DocumentStart and DocumentEnd are read when the mapping runs, so the client
                    // keeps those values until it runs again.
                    handler.PlatformView.SetWebViewClient(new JavascriptWebViewClient(hybridHandler, hybridHandler.VirtualView?.DocumentStart, hybridHandler.VirtualView?.DocumentEnd));
                }
            });
        }

        var jsBridge = new JsBridgeAndroid(this);
        // Page script reaches the bridge as AndroidInterface.PostMessage(data).
        mauiWebView.AddJavascriptInterface(jsBridge, "AndroidInterface");

        return mauiWebView;
    }

    private static bool _webViewClientMapped;

    public IHybridWebView VirtualView => base.VirtualView as IHybridWebView;

    WebView IHybridWebViewHandler.PlatformView => PlatformView;

    public class JavascriptWebViewClient : MauiWebViewClient
    {
        private readonly string _documentStart;
        private readonly string _documentEnd;

        public JavascriptWebViewClient(HybridWebViewHandler handler, string documentStart, string documentEnd) : base(handler)
        {
            _documentStart = documentStart;
            _documentEnd = documentEnd;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            // Post queues the evaluation on the view's thread instead of running it inside the
            // callback.
            view?.Post(() => view.EvaluateJavascript($@"javascript:{_documentStart}", null));
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            view?.Post(() => view.EvaluateJavascript($@"javascript:{_documentEnd}", null));
            base.OnPageFinished(view, url);
        }
    }

    private sealed class JsBridgeAndroid : Java.Lang.Object
    {
        /// <summary>
        /// Held weakly so the Java-side bridge does not keep the handler alive; once it is
        /// collected, incoming messages are ignored.
        /// </summary>
        private readonly WeakReference<HybridWebViewHandler> _hybridWebViewRenderer;

        internal JsBridgeAndroid(HybridWebViewHandler hybridRenderer) =>
            _hybridWebViewRenderer = new WeakReference<HybridWebViewHandler>(hybridRenderer);

        /// <summary>
        /// JavascriptInterface exposes the method to page script, and Export gives it the Java name
        /// PostMessage.
        /// </summary>
        [JavascriptInterface]
        [Export("PostMessage")]
        public void InvokeAction(string data)
        {
            if (_hybridWebViewRenderer.TryGetTarget(out var hybridRenderer))
            {
                hybridRenderer.VirtualView?.InvokeAction(data);
            }
        }
    }
}
