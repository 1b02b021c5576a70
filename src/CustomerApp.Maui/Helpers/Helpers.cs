// The dealer app's helpers (CustomerApp.Helpers) that its code calls and no first-commit file holds.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using CustomerApp.Enums;
using CustomerApp.Models.Charge;
using CustomerApp.Services.UI;
using Microsoft.Maui.Maps;

namespace CustomerApp.Helpers;

public static class ViewModelResolver
{
    private static readonly Dictionary<Type, Type> Views = new();

    public static void Add(Type viewModelType, Type viewType) => Views[viewModelType] = viewType;

    public static Type? GetViewType(Type viewModelType) => Views.GetValueOrDefault(viewModelType);
}

public static class ResourceHelper
{
    public static T Get<T>(string key) =>
        Application.Current is { } app && app.Resources.TryGetValue(key, out var value) && value is T result ? result : default!;
}

public static class DateTimeHelper
{
    public static string DateOutput(DateTime? date, DateTimeFormat format = DateTimeFormat.FullDate) =>
        date?.ToString(format == DateTimeFormat.FullMonthDate ? "d MMMM yyyy" : "dd/MM/yyyy", CultureInfo.GetCultureInfo("en-GB")) ?? string.Empty;
}

public static class KeyboardHelper
{
    public static void HideKeyboard() => Resolver.Resolve<IUserInputService>().HideKeyboard();
}

public static class EmailHelper
{
    public static async Task SendEmail(string address)
    {
        if (Email.Default.IsComposeSupported)
        {
            await Email.Default.ComposeAsync(new EmailMessage { To = new List<string> { address } });
        }
    }
}

public static class VehicleRegistrationHelper
{
    public static string FormatRegistration(string? registration, string separator = " ")
    {
        var reg = (registration ?? string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
        return reg.Length > 4 ? reg[..^3] + separator + reg[^3..] : reg;
    }
}

public static class DeviceDisplayHelper
{
    public static double DisplayWidth => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
}

public static class DocumentPathHelper
{
    public static string GetDocumentPath() => Directory.CreateDirectory(FileSystem.AppDataDirectory).FullName;
}

public record MapLoadingInfo(double MidPointLat, double MidPointLong, Distance Radius);

public static class MapHelper
{
    public static MapLoadingInfo CalculateMapLoading(Location userLocation, IEnumerable<ChargeLocation> chargeLocations)
    {
        var nearest = chargeLocations.Where(c => c.Location is not null)
            .OrderBy(c => Location.CalculateDistance(userLocation, c.Location!, DistanceUnits.Miles))
            .Select(c => c.Location!)
            .FirstOrDefault() ?? userLocation;
        var miles = Location.CalculateDistance(userLocation, nearest, DistanceUnits.Miles);
        return new MapLoadingInfo((userLocation.Latitude + nearest.Latitude) / 2, (userLocation.Longitude + nearest.Longitude) / 2,
            Distance.FromMiles(Math.Max(miles * 0.6, 1)));
    }
}

public class ObservableRangeCollection<T> : ObservableCollection<T>
{
    public ObservableRangeCollection()
    {
    }

    public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
    {
    }
}
