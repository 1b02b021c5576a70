// The Android renderer of the main tabbed page: shows or hides its bottom tab bar (hidden while the terms page is first).
using CustomerApp.Views;
using Microsoft.Maui.ApplicationModel;

namespace CustomerApp.Platforms.Android.Renderers;

public class ExtendedTabbedPageRenderer : global::Android.Views.ViewGroup, IViewHandler
{
    public ExtendedTabbedPageRenderer() : base(Platform.CurrentActivity) { }

    public object PlatformView => this;
    public IElement VirtualView { get; private set; }

    public void SetVirtualView(IElement view)
    {
        VirtualView = view;
        UpdateTabVisibility(view is MainTabbedPage { TabBarIsVisible: false });
    }

    public void DisconnectHandler() { }

    public void UpdateTabVisibility(bool hideTabs) => ((TabbedPage)VirtualView).TabBarHidden = hideTabs;
}
