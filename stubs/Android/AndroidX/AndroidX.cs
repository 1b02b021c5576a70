// Stand-in for the AndroidX bindings: AppCompatEditText, ContextCompat, ActivityCompat, NotificationManagerCompat, OnBackPressedCallback.
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Microsoft.Maui.StandIn;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatEditText : Android.Widget.EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : global::Android.App.Activity { }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            var name = permission.Split('.').Last();
            return PhoneLog.Answer("permission." + name, PhoneLog.Answer("permission", "Granted")).Equals("Granted", System.StringComparison.OrdinalIgnoreCase)
                ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(global::Android.App.Activity activity, string[] permissions, int requestCode)
        {
            foreach (var p in permissions) PhoneLog.Ask("permission " + p.Split('.').Last());
            var results = permissions.Select(p => AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity, p)).ToArray();
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public sealed class NotificationManagerCompat
    {
        readonly Context _context;
        NotificationManagerCompat(Context context) => _context = context;
        public static NotificationManagerCompat From(Context context) => new(context);
        public bool AreNotificationsEnabled() => AndroidX.Core.Content.ContextCompat.CheckSelfPermission(_context, Android.Manifest.Permission.PostNotifications) == Permission.Granted;
    }
}

namespace AndroidX.Activity
{
    public abstract class OnBackPressedCallback : Java.Lang.Object
    {
        protected OnBackPressedCallback(bool enabled) => Enabled = enabled;
        public bool Enabled { get; set; }
        public abstract void HandleOnBackPressed();
    }
}
