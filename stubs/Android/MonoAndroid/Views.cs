// Stand-in for Mono.Android views: Android.Views, Android.Graphics, Android.Webkit, Android.Text, Android.Gms.Maps.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Graphics
{
    public readonly struct Color
    {
        public Color(int argb) => ToArgb = argb;
        public int ToArgb { get; }
        public static Color Transparent => new(0);
    }

    public class Bitmap : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable() { }
        public Drawable(int resourceId) => ResourceId = resourceId;
        public int ResourceId { get; }
    }
}

namespace Android.Text { internal static class TextNamespace { } }

namespace Android.Views
{
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; _x = x; _y = y; }
        readonly float _x, _y;
        public MotionEventActions Action { get; }
        public float GetX() => _x;
        public float GetY() => _y;
    }

    [Flags]
    public enum WindowManagerFlags { TranslucentStatus = 67108864 }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public View DecorView { get; } = new ViewGroup(null);
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;
        public Context Context { get; }
        public IViewParent Parent { get; internal set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsFocused { get; private set; }
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public Android.Graphics.Color BackgroundColor { get; private set; }
        public (int Left, int Top, int Right, int Bottom) Padding { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) => HasFocus = hasFocus;
            public bool HasFocus { get; }
        }

        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public bool DispatchTouch(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        public bool RequestFocus() { if (!IsFocused) { IsFocused = true; FocusChange?.Invoke(this, new FocusChangeEventArgs(true)); } return true; }
        public void ClearFocus() { if (IsFocused) { IsFocused = false; FocusChange?.Invoke(this, new FocusChangeEventArgs(false)); } }
        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;
        public void SetPadding(int left, int top, int right, int bottom) => Padding = (left, top, right, bottom);
        public void GetLocationOnScreen(int[] location) { location[0] = 0; location[1] = 0; }

        public bool Post(Action action)
        {
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(action);
            return true;
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => _children[index];
        public void AddView(View child) { _children.Add(child); child.Parent = this; }
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; }
            public int Height { get; }
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool SupportMultipleWindows { get; private set; }
        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : Android.Views.View
    {
        readonly List<string> _scripts = new();
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new();
        public WebViewClient WebViewClient { get; private set; }
        public Dictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new();
        public IReadOnlyList<string> Scripts => _scripts;
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => JavascriptInterfaces[interfaceName] = obj;
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { _scripts.Add(script); resultCallback?.OnReceiveValue(null); }
    }
}

namespace Android.Gms.Maps
{
    public class MapView : Android.Views.ViewGroup
    {
        public MapView(Context context) : base(context) { }
    }
}
