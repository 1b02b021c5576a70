// Stand-in for Mono.Android: the Android.App, Content, OS, Runtime, Locations and Manifest members the MAUI app calls (activities run through Perform*).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Microsoft.Maui.StandIn;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) => Exception = e;
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        public static bool RaiseThrowable(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new();
        public void PutString(string key, string value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public ICollection<string> KeySet() => _values.Keys;
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096 }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class Theme : Java.Lang.Object
        {
            public List<int> Applied { get; } = new();
            public void ApplyStyle(int resId, bool force) => Applied.Add(resId);
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string UiModeService = "uimode";

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            LocationService => new Android.Locations.LocationManager(),
            NotificationService => new Android.App.NotificationManager(),
            UiModeService => new Android.App.UiModeManager(),
            _ => null,
        };

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => id == 0 ? null : new Android.Graphics.Drawables.Drawable(id);
    }

    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        readonly Dictionary<string, string> _extras = new();

        public Intent() { }
        public Intent(string action) => Action = action;
        public string Action { get; set; }
        public string DataString { get; set; }
        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var v) ? v : null;
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public bool IsLocationEnabled => PhoneLog.Answer("location", "on") != "off";
        public bool IsProviderEnabled(string provider) => IsLocationEnabled;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataSchemes { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public bool AutoVerify { get; set; }
    }

    public class Application : ContextWrapper
    {
        static Context _context;
        public Application() => _context = this;
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) => _context = this;

        public static Context Context => _context ??= new ContextWrapper();

        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        bool _finished;
        public Intent Intent { get; set; }
        public Application Application => Application.Context as Application;
        public Window Window { get; } = new Window();
        public Resources.Theme Theme { get; } = new Resources.Theme();
        public ScreenOrientation RequestedOrientation { get; set; }
        public bool IsFinishing => _finished;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool DispatchTouchEvent(MotionEvent e) => true;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        public virtual void Finish()
        {
            _finished = true;
            PhoneLog.Ask("finish " + GetType().Name);
        }

        public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); OnStart(); OnResume(); }
        public void PerformResume() { OnStart(); OnResume(); }
        public void PerformPause() { OnPause(); OnStop(); }
        public void PerformNewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public static NotificationManager FromContext(Context context) => new();
        public void CreateNotificationChannel(NotificationChannel channel) => PhoneLog.Ask("notification channel " + channel.Id);
        public void Cancel(int id) => PhoneLog.Ask("notification cancel " + id);
        public void CancelAll() => PhoneLog.Ask("notification cancel all");
    }

    public enum UiNightMode { Auto = 0, No = 1, Yes = 2 }

    public class UiModeManager : Java.Lang.Object
    {
        public UiNightMode NightMode => PhoneLog.Answer("theme", "Light").Equals("Dark", StringComparison.OrdinalIgnoreCase) ? UiNightMode.Yes : UiNightMode.No;
    }
}
