// Stand-in for Xamarin.Forms: OnIdiom/OnPlatform, platform-specifics (PlatformConfiguration) and Xamarin.Forms.Maps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    public class OnIdiom<T>
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }
        public T Desktop { get; set; }
        public T TV { get; set; }
        public T Watch { get; set; }
        public T Default { get; set; }

        public static implicit operator T(OnIdiom<T> onIdiom)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Tablet: return onIdiom.Tablet;
                case TargetIdiom.Desktop: return onIdiom.Desktop;
                case TargetIdiom.TV: return onIdiom.TV;
                case TargetIdiom.Watch: return onIdiom.Watch;
                default: return onIdiom.Phone;
            }
        }
    }

    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        public IList<On> Platforms { get; } = new List<On>();
        public T Android { get; set; }
        public T iOS { get; set; }
        public T WinPhone { get; set; }
        public T Default { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            var on = onPlatform.Platforms.FirstOrDefault(o => o.Platform.Contains(Device.RuntimePlatform));
            if (on != null) return (T)Conv.To(on.Value, typeof(T));
            return Device.RuntimePlatform == Device.iOS ? onPlatform.iOS : Device.RuntimePlatform == Device.Android ? onPlatform.Android : onPlatform.Default;
        }
    }

    public sealed class ListStringTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => value.Split(',').Select(x => x.Trim()).ToList();
    }

    [ContentProperty("Value")]
    public sealed class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; } = new List<string>();
        public object Value { get; set; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
    public sealed class Android : IConfigPlatform { }
}

namespace Xamarin.Forms
{
    public interface IConfigPlatform { }

    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        TElement Element { get; }
    }

    internal class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement>
        where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformElementConfiguration(TElement element) { Element = element; }
        public TElement Element { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Page;

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Attached<FormsElement, bool>("UseSafeArea");

        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);

        public static IPlatformElementConfiguration<iOS, FormsElement> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value)
        {
            SetUseSafeArea(config.Element, value);
            return config;
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    using FormsElement = Xamarin.Forms.Application;

    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }

    public static class Application
    {
        public static readonly BindableProperty WindowSoftInputModeAdjustProperty = BindableProperty.Attached<FormsElement, WindowSoftInputModeAdjust>("WindowSoftInputModeAdjust");

        public static void SetWindowSoftInputModeAdjust(BindableObject element, WindowSoftInputModeAdjust value) => element.SetValue(WindowSoftInputModeAdjustProperty, value);
    }
}

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public double Kilometers => Meters / 1000;
        public double Miles => Meters / 1609.344;
        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees) { Center = center; LatitudeDegrees = latitudeDegrees; LongitudeDegrees = longitudeDegrees; }
        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromKilometers(LatitudeDegrees * 111.32 / 2);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var lat = 2 * radius.Kilometers / 111.32;
            return new MapSpan(center, lat, lat / Math.Max(0.01, Math.Cos(center.Latitude * Math.PI / 180)));
        }
    }

    public enum MapType { Street, Satellite, Hybrid }
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Make<Pin, string>("Label");
        public static readonly BindableProperty AddressProperty = BindableProperty.Make<Pin, string>("Address");
        public static readonly BindableProperty PositionProperty = BindableProperty.Make<Pin, Position>("Position");
        public static readonly BindableProperty TypeProperty = BindableProperty.Make<Pin, PinType>("Type");

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public PinType Type { get => (PinType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

        public event EventHandler Clicked;

        /// <summary>A tap on the pin's marker.</summary>
        public bool SendMarkerClick()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            return false;
        }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Make<Map, MapType>("MapType");
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Make<Map, bool>("IsShowingUser");
        public static readonly BindableProperty HasZoomEnabledProperty = BindableProperty.Make<Map, bool>("HasZoomEnabled", true);

        readonly ElementCollection<Pin> pins;

        public Map() { pins = new ElementCollection<Pin>(this); }
        public Map(MapSpan region) : this() { MoveToRegion(region); }

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public bool HasZoomEnabled { get => (bool)GetValue(HasZoomEnabledProperty); set => SetValue(HasZoomEnabledProperty, value); }
        public IList<Pin> Pins => pins;
        public MapSpan VisibleRegion { get; private set; }

        public override IEnumerable<Element> LogicalChildren => pins.ToList();

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }
}
