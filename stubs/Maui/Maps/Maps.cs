// Stand-in for Microsoft.Maui.Controls.Maps and Microsoft.Maui.Maps: map control with pins and a visible region (nothing is drawn).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Devices.Sensors;

namespace Microsoft.Maui.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public readonly struct Distance
    {
        const double MetersPerMile = 1609.344;
        public Distance(double meters) => Meters = meters;
        public double Meters { get; }
        public double Kilometers => Meters / 1000;
        public double Miles => Meters / MetersPerMile;
        public static Distance FromMeters(double meters) => new(meters);
        public static Distance FromKilometers(double kilometers) => new(kilometers * 1000);
        public static Distance FromMiles(double miles) => new(miles * MetersPerMile);
        public static Distance BetweenPositions(Location a, Location b) => FromKilometers(Location.CalculateDistance(a, b, DistanceUnits.Kilometers));
    }

    public sealed class MapSpan
    {
        const double EarthCircumferenceKm = 40075.017;

        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center; LatitudeDegrees = Math.Min(latitudeDegrees, 90); LongitudeDegrees = Math.Min(longitudeDegrees, 180);
        }

        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromKilometers(Math.Min(LatitudeDegrees, LongitudeDegrees * Math.Cos(Center.Latitude * Math.PI / 180)) / 360 * EarthCircumferenceKm / 2);

        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            var lat = 2 * radius.Kilometers / EarthCircumferenceKm * 360;
            return new MapSpan(center, lat, lat / Math.Cos(center.Latitude * Math.PI / 180));
        }

        public MapSpan WithZoom(double zoomFactor) => new(Center, LatitudeDegrees / zoomFactor, LongitudeDegrees / zoomFactor);
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    using Microsoft.Maui.Maps;

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Location location) => Location = location;
        public Location Location { get; }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin));
        public static readonly BindableProperty LocationProperty = BindableProperty.Create(nameof(Location), typeof(Location), typeof(Pin));
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin));
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public Location Location { get => (Location)GetValue(LocationProperty); set => SetValue(LocationProperty, value); }
        public PinType Type { get => (PinType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public object MarkerId { get; set; }
        public event EventHandler<PinClickedEventArgs> MarkerClicked;
        public event EventHandler<PinClickedEventArgs> InfoWindowClicked;

        public bool SendMarkerClick()
        {
            var e = new PinClickedEventArgs();
            MarkerClicked?.Invoke(this, e);
            return !e.HideInfoWindow;
        }

        public void SendInfoWindowClick() => InfoWindowClicked?.Invoke(this, new PinClickedEventArgs());
    }

    [ContentProperty(nameof(Pins))]
    public class Map : View
    {
        readonly ElementCollection<Pin> _pins;

        public Map() => _pins = new ElementCollection<Pin>(this);
        public Map(MapSpan region) : this() => MoveToRegion(region);

        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map));
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map));
        public static readonly BindableProperty IsScrollEnabledProperty = BindableProperty.Create(nameof(IsScrollEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty IsZoomEnabledProperty = BindableProperty.Create(nameof(IsZoomEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map), propertyChanged: (b, o, n) => ((Map)b).MakePins());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Map), propertyChanged: (b, o, n) => ((Map)b).MakePins());
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsScrollEnabled { get => (bool)GetValue(IsScrollEnabledProperty); set => SetValue(IsScrollEnabledProperty, value); }
        public bool IsZoomEnabled { get => (bool)GetValue(IsZoomEnabledProperty); set => SetValue(IsZoomEnabledProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public IList<Pin> Pins => _pins;
        public MapSpan VisibleRegion { get; private set; }
        public event EventHandler<MapClickedEventArgs> MapClicked;

        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_pins);

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }

        void MakePins()
        {
            _pins.Clear();
            foreach (var item in ItemsSource ?? Array.Empty<object>())
            {
                var pin = ItemTemplate?.CreateContent() as Pin ?? new Pin { Label = item?.ToString() };
                pin.BindingContext = item;
                _pins.Add(pin);
            }
        }

        public void SendMapClicked(Location location) => MapClicked?.Invoke(this, new MapClickedEventArgs(location));
    }
}
