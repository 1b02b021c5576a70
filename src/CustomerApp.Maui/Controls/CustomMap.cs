// The dealer app's map control, as MapExtensions moves it (animations finish at once); its pins come from ItemsSource and report the item tapped.
using System.Collections.Specialized;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;

namespace CustomerApp.Controls;

public class CustomMap : Microsoft.Maui.Controls.Maps.Map
{
    public event EventHandler<object?>? CustomMarkerClicked;

    public CustomMap()
    {
        ((INotifyCollectionChanged)Pins).CollectionChanged += (_, e) =>
        {
            foreach (Pin pin in e.NewItems ?? Array.Empty<Pin>())
                pin.MarkerClicked += (sender, _) => CustomMarkerClicked?.Invoke(this, ((Pin)sender!).BindingContext);
        };
    }

    public void MoveToRegion(MapSpan mapSpan, bool animated) => MoveToRegion(mapSpan);

    public void ChangeMarkerIcon(object? item)
    {
        foreach (var pin in Pins)
            pin.Type = pin.BindingContext == item ? PinType.SavedPin : PinType.Place;
    }

    public void ResetMarkers() => ChangeMarkerIcon(null);
}
