/*
 * Centres a custom map on a location and shows a surrounding region three miles in radius unless a
 * distance is given. The move is animated by default.
 */
using CustomerApp.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace CustomerApp.Extensions;

public static class MapExtensions
{
    public static void MoveMapToLocation(this CustomMap map, Location location, Distance? radius = null, bool animated = true)
    {
        var mapSpan = MapSpan.FromCenterAndRadius(location, radius is not null ? (Distance)radius : Distance.FromMiles(3));

        map.MoveToRegion(mapSpan, animated);
    }
}
