// Stand-in for Xamarin.Essentials: device facts, preferences in the phone's settings file, and phone services logged on CustomerApp.Stubs.Phone.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using CustomerApp.Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        public static string Get(string key, string defaultValue) => Phone.Get(key) ?? defaultValue;

        public static void Set(string key, string value) => Phone.Set(key, value);
    }

    public static class MainThread
    {
        public static bool IsMainThread => MainLoop.IsMainThread;

        public static void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
    }

    public static class AppInfo
    {
        static Version Version => Application.Current?.GetType().Assembly.GetName().Version ?? new Version(1, 0, 0);

        public static string VersionString => Version.ToString(3);

        public static string BuildString => Math.Max(Version.Revision, 0).ToString();
    }

    public record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public override string ToString() => Name;
    }

    public record struct DeviceIdiom(string Name)
    {
        public override string ToString() => Name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => new DevicePlatform(Device.RuntimePlatform);
        public static DeviceIdiom Idiom => new DeviceIdiom(Device.Idiom.ToString());
        public static string Model => Environment.MachineName;
        public static string Manufacturer => Environment.OSVersion.Platform.ToString();
        public static string VersionString => Environment.OSVersion.Version.ToString();
    }

    public enum DisplayOrientation { Portrait, Landscape }

    public enum DisplayRotation { Rotation0 }

    public struct DisplayInfo
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Density { get; set; }
        public DisplayOrientation Orientation { get; set; }
        public DisplayRotation Rotation { get; set; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var density = double.Parse(Phone.Answer("density", "3"), CultureInfo.InvariantCulture);
                var size = DeviceHooks.ScreenSize;
                return new DisplayInfo
                {
                    Width = size.Width * density,
                    Height = size.Height * density,
                    Density = density,
                    Orientation = size.Width > size.Height ? DisplayOrientation.Landscape : DisplayOrientation.Portrait,
                    Rotation = DisplayRotation.Rotation0
                };
            }
        }
    }

    public enum NetworkAccess { None, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Phone.Answer("connected", "true") != "false" ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    public static class Permissions { }

    public static class Platform { }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(Phone.Answer("canopen", "true") != "false");

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Phone.Do("open: " + uri);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public enum BrowserTitleMode { Show }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public Color PreferredToolbarColor { get; set; }
        public Color PreferredControlColor { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });

        public static Task OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Phone.Do($"browser ({options.LaunchMode}): {uri}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Phone.Do("dial: " + number);
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Phone.Do("clipboard: " + text);
            return Task.CompletedTask;
        }
    }

    public enum HapticFeedbackType { Click }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type) => Phone.Do("haptic: " + type);
    }

    public class ScreenshotResult
    {
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(new MemoryStream());
    }

    public static class Screenshot
    {
        public static Task<ScreenshotResult> CaptureAsync()
        {
            Phone.Do("screenshot");
            return Task.FromResult(new ScreenshotResult());
        }
    }

    public class FileResult
    {
        readonly string path;

        internal FileResult(string path) { this.path = path; }

        public string FileName => Path.GetFileName(path);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(path));
    }

    public static class FilePicker
    {
        public static Task<FileResult> PickAsync()
        {
            Phone.Do("pick file");
            var path = Phone.Answer("file", null);
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }
}
