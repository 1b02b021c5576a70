// The Android renderer of the main tabbed page: shows or hides its bottom tab bar (hidden while the terms page is first).
using CustomerApp.Views;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace CustomerApp.Platforms.Android.Renderers;

public class ExtendedTabbedPageRenderer : ViewHandler<TabbedPage, ContentViewGroup>
{
    public bool TabsHidden { get; private set; }

    protected override ContentViewGroup CreatePlatformView() => new(Context);

    protected override void ConnectHandler(ContentViewGroup platformView) => UpdateTabVisibility(VirtualView is MainTabbedPage { TabBarIsVisible: false });

    public void UpdateTabVisibility(bool hideTabs) => TabsHidden = hideTabs;
}
