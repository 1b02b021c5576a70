// Stand-in for Microsoft.Maui.Essentials: connectivity, device and app info, launcher, browser, maps, permissions, geolocation, e-mail, dialler, share (requests logged in PhoneLog, answers from PhoneLog.Answer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.StandIn;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }
    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles) { NetworkAccess = access; ConnectionProfiles = connectionProfiles; }
        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
        IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public static class Connectivity
    {
        sealed class Impl : IConnectivity
        {
            public NetworkAccess NetworkAccess => PhoneLog.Answer("connected", "true") == "false" ? NetworkAccess.None : Enum.Parse<NetworkAccess>(PhoneLog.Answer("network", "Internet"), true);
            public IEnumerable<ConnectionProfile> ConnectionProfiles => PhoneLog.Answer("profiles", "WiFi").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(p => Enum.Parse<ConnectionProfile>(p.Trim(), true)).ToList();
            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
            public void Raise() => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }

        static readonly Impl _impl = new();
        public static IConnectivity Current => _impl;
        public static NetworkAccess NetworkAccess => _impl.NetworkAccess;

        public static void Changed() => _impl.Raise();
    }
}

namespace Microsoft.Maui.Devices
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;
        DevicePlatform(string name) => _name = name;
        public static DevicePlatform Android { get; } = new("Android");
        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string Manufacturer => PhoneLog.Answer("manufacturer", "StandIn");
        public static string Model => PhoneLog.Answer("model", "Phone");
        public static string VersionString => PhoneLog.Answer("osversion", "14");
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public interface IDeviceDisplay
    {
        DisplayInfo MainDisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        sealed class Impl : IDeviceDisplay
        {
            public DisplayInfo MainDisplayInfo
            {
                get
                {
                    var p = PhoneLog.Answer("display", "1080,2340,2.75").Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    return new DisplayInfo(p[0], p[1], p[2]);
                }
            }
        }

        public static IDeviceDisplay Current { get; } = new Impl();
        public static DisplayInfo MainDisplayInfo => Current.MainDisplayInfo;
    }
}

namespace Microsoft.Maui.Devices.Sensors
{
    public class Location
    {
        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public static double CalculateDistance(Location a, Location b, DistanceUnits units)
        {
            double R(double d) => d * Math.PI / 180;
            var h = Math.Pow(Math.Sin(R(b.Latitude - a.Latitude) / 2), 2) + Math.Cos(R(a.Latitude)) * Math.Cos(R(b.Latitude)) * Math.Pow(Math.Sin(R(b.Longitude - a.Longitude) / 2), 2);
            var km = 2 * 6371 * Math.Asin(Math.Sqrt(h));
            return units == DistanceUnits.Miles ? km / 1.609344 : km;
        }

        public override string ToString() => FormattableString.Invariant($"{Latitude},{Longitude}");
    }

    public enum DistanceUnits { Kilometers, Miles }

    public class Placemark
    {
        public string PostalCode { get; set; }
        public override string ToString() => PostalCode;
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public interface IGeolocation
    {
        Task<Location> GetLocationAsync(GeolocationRequest request);
    }

    public static class Geolocation
    {
        sealed class Impl : IGeolocation
        {
            public Task<Location> GetLocationAsync(GeolocationRequest request)
            {
                PhoneLog.Ask("location");
                var a = PhoneLog.Answer("location", "51.5074,-0.1278");
                if (a == "off") throw new ApplicationModel.FeatureNotEnabledException("Location services are not enabled on device.");
                if (a == "denied") throw new ApplicationModel.PermissionException("Location permission was not granted: Denied");
                if (a == "none") return Task.FromResult<Location>(null);
                var p = a.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return Task.FromResult(new Location(p[0], p[1]));
            }

        }

        public static IGeolocation Default { get; } = new Impl();
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }
        public FeatureNotEnabledException(string message) : base(message) { }
    }
    public class FeatureNotSupportedException : NotSupportedException { public FeatureNotSupportedException(string message) : base(message) { } }
    public class PermissionException : UnauthorizedAccessException { public PermissionException(string message) : base(message) { } }

    public enum AppTheme { Unspecified, Light, Dark }

    public interface IAppInfo
    {
        string VersionString { get; }
        void ShowSettingsUI();
    }

    public static class AppInfo
    {
        sealed class Impl : IAppInfo
        {
            public string VersionString => PhoneLog.Answer("appversion", "1.0.0");
            public void ShowSettingsUI() => PhoneLog.Ask("settings");
        }

        public static IAppInfo Current { get; } = new Impl();
        public static string VersionString => Current.VersionString;
        public static void ShowSettingsUI() => Current.ShowSettingsUI();
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    public interface ILauncher
    {
        Task<bool> OpenAsync(Uri uri);
        Task<bool> OpenAsync(OpenFileRequest request);
        Task<bool> TryOpenAsync(Uri uri);
    }

    public static class Launcher
    {
        sealed class Impl : ILauncher
        {
            public Task<bool> OpenAsync(Uri uri) { PhoneLog.Ask("open " + uri.OriginalString); return Task.FromResult(true); }
            public Task<bool> OpenAsync(OpenFileRequest request) { PhoneLog.Ask($"open file {request.File?.FullPath} ({request.Title})" + PdfText(request.File?.FullPath)); return Task.FromResult(true); }

            // What a PDF viewer shows of a simple PDF: the text of its Tj operators, line by line.
            static string PdfText(string path) => path != null && path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(path)
                ? ": " + string.Join(" / ", System.Text.RegularExpressions.Regex.Matches(System.IO.File.ReadAllText(path, System.Text.Encoding.Latin1), @"\(((?:\\.|[^\\)])*)\)\s*Tj")
                    .Select(m => System.Text.RegularExpressions.Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1")))
                : "";
            public async Task<bool> TryOpenAsync(Uri uri) => bool.Parse(PhoneLog.Answer("launcher", "true")) && await OpenAsync(uri);
        }

        public static ILauncher Default { get; } = new Impl();
        public static Task<bool> OpenAsync(Uri uri) => Default.OpenAsync(uri);
        public static Task<bool> OpenAsync(OpenFileRequest request) => Default.OpenAsync(request);
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public class BrowserLaunchOptions
    {
        public Color PreferredToolbarColor { get; set; }
        public BrowserLaunchMode LaunchMode { get; set; }
    }

    public interface IBrowser
    {
        Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options);
    }

    public static class Browser
    {
        sealed class Impl : IBrowser
        {
            public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { PhoneLog.Ask("browser " + uri); return Task.FromResult(true); }
        }

        public static IBrowser Default { get; } = new Impl();
    }

    public static class BrowserExtensions
    {
        public static Task<bool> OpenAsync(this IBrowser browser, string uri, BrowserLaunchOptions options) => browser.OpenAsync(new Uri(uri), options);
    }

    public class MapLaunchOptions { public string Name { get; set; } }

    public interface IMap
    {
        Task OpenAsync(Placemark placemark, MapLaunchOptions options);
    }

    public static class Map
    {
        sealed class Impl : IMap
        {
            public Task OpenAsync(Placemark placemark, MapLaunchOptions options) { PhoneLog.Ask("map " + placemark); return Task.CompletedTask; }
        }

        public static IMap Default { get; } = new Impl();
    }

    public static class MapExtensions
    {
        public static Task OpenAsync(this IMap map, Placemark placemark) => map.OpenAsync(placemark, null);
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted, Limited }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            string Name => GetType().Name;
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Status);
            public virtual Task<PermissionStatus> RequestAsync() { PhoneLog.Ask("permission " + Name); return Task.FromResult(Status); }
            PermissionStatus Status => Enum.Parse<PermissionStatus>(PhoneLog.Answer("permission." + Name, PhoneLog.Answer("permission", "Granted")), true);
        }

        public class Camera : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new() => new T().CheckStatusAsync();
        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new() => new T().RequestAsync();
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new();
    }

    public interface IEmail
    {
        bool IsComposeSupported { get; }
        Task ComposeAsync(EmailMessage message);
    }

    public static class Email
    {
        sealed class Impl : IEmail
        {
            public bool IsComposeSupported => bool.Parse(PhoneLog.Answer("email", "true"));
            public Task ComposeAsync(EmailMessage message)
            {
                if (!IsComposeSupported) throw new FeatureNotSupportedException("No e-mail app.");
                PhoneLog.Ask($"email {string.Join(",", message?.To ?? new List<string>())} | {message?.Subject} | {message?.Body}");
                return Task.CompletedTask;
            }
        }

        public static IEmail Default { get; } = new Impl();
    }

    public interface IPhoneDialer
    {
        bool IsSupported { get; }
        void Open(string number);
    }

    public static class PhoneDialer
    {
        sealed class Impl : IPhoneDialer
        {
            public bool IsSupported => bool.Parse(PhoneLog.Answer("dialer", "true"));
            public void Open(string number)
            {
                if (!IsSupported) throw new FeatureNotSupportedException("No dialler.");
                if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
                PhoneLog.Ask("dial " + number);
            }
        }

        public static IPhoneDialer Default { get; } = new Impl();
        public static void Open(string number) => Default.Open(number);
    }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public class ShareTextRequest
    {
        public ShareTextRequest(string text, string title) { Text = text; Title = title; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public interface IShare
    {
        Task RequestAsync(ShareTextRequest request);
    }

    public static class Share
    {
        sealed class Impl : IShare
        {
            public Task RequestAsync(ShareTextRequest request) { PhoneLog.Ask($"share {request.Title} | {request.Text} | {request.Uri}"); return Task.CompletedTask; }
        }

        public static IShare Default { get; } = new Impl();
        public static Task RequestAsync(ShareTextRequest request) => Default.RequestAsync(request);
    }
}
