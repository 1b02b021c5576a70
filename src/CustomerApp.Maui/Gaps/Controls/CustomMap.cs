// The dealer app's map control, as MapExtensions moves it (animations finish at once).
using Microsoft.Maui.Maps;

namespace CustomerApp.Controls;

public class CustomMap : Microsoft.Maui.Controls.Maps.Map
{
    public void MoveToRegion(MapSpan mapSpan, bool animated) => MoveToRegion(mapSpan);
}
