/*
 * Builds the app's main tab bar from injected pages and swaps tabs as the terms-acceptance and
 * login state change. The constructor chooses the starting set, with an unwrapped terms page first
 * when terms are not accepted. The Set*Tabbar and SetInitialStateFromTerms methods then edit
 * Children by fixed index on the main thread and raise TabsChanged. Tab icons are switched between
 * selected and unselected images each time the current page changes.
 */
using System.Linq;
using CustomerApp.Helpers;
using CustomerApp.Platforms.Android.Renderers;
using CustomerApp.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using TabbedPage = Microsoft.Maui.Controls.TabbedPage;
using Page = Microsoft.Maui.Controls.Page;

namespace CustomerApp.Views;

public class MainTabbedPage : TabbedPage
{
    public MainTabbedPage(MainTabbedViewModel vm, TermsPage termsPage, LoginPage loginPage, MyCarPage myCarPage,
        SearchScanPage searchPage, BranchesPage branchesPage, RewardsPage rewardsPage, MorePage morePage)
    {
        SelectedTabColor = ResourceHelper.Get<Color>("Primary");
        UnselectedTabColor = ResourceHelper.Get<Color>("Primary");
        On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
        On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
        On<iOS>().SetTranslucencyMode(TranslucencyMode.Translucent);
        BindingContext = vm;
        // The local is named isLoggedIn but holds the terms flag, so a user who has not accepted
        // terms starts with the tab bar hidden.
        var isLoggedIn = Preferences.Get("AcceptedTerms", false);
        TabBarIsVisible = isLoggedIn;
        if (!isLoggedIn)
        {
            Children.Add(termsPage);
            UpdateTabVisibility(true);
        }
        
        // Tab order is: account tab (MyCar or Login), search, branches, rewards only when logged
        // in, then more; the index-based edits below rely on this layout.
        Children.Add(vm.IsLoggedIn ? WrapInNavigation(myCarPage) : WrapInNavigation(loginPage));
        Children.Add(WrapInNavigation(searchPage));
        Children.Add(WrapInNavigation(branchesPage));
        if(vm.IsLoggedIn)
            Children.Add(WrapInNavigation(rewardsPage));

        Children.Add(WrapInNavigation(morePage));
    }

    /// <summary>
    /// Guards OnAppearing so InitialiseAsync runs once, on first appearance only; it is not
    /// awaited.
    /// </summary>
    private bool _isInitialised;
    public bool TabBarIsVisible { get; set; }
    public event EventHandler TabsChanged;

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (_isInitialised)
            return;
        ((IViewModel)BindingContext).InitialiseAsync();
        _isInitialised = true;
    }

    protected override void OnCurrentPageChanged()
    {
        base.OnCurrentPageChanged();

        // ToArray iterates over a snapshot of Children.
        foreach (var page in Children.ToArray())
        {
            Page rootPage = page;
            NavigationPage navigationPage = null;
            if (page is NavigationPage)
            {
                navigationPage = (NavigationPage)page;
                rootPage = navigationPage.RootPage;
            }

            // The first child whose root page is not an ITabPage ends the whole loop, so tabs
            // after it keep their current icons.
            if (rootPage is not ITabPage tabPage)
                return;

            if (CurrentPage is NavigationPage navPage && navPage.RootPage == rootPage)
            {
                if (navigationPage is not null)
                    navigationPage.IconImageSource = tabPage.SelectedImageSource;
            }
            else if (navigationPage is not null)
            {
                navigationPage.IconImageSource = tabPage.UnSelectedImageSource;
            }
        }
    }

    public void SetLoggedInTabbar()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Index 0 is the account tab and 3 is where rewards goes, just before the more tab, in
            // the layout without the terms page: login, search, branches, more.
            Children[0] = WrapInNavigation(Resolver.Resolve<MyCarPage>());
            Children.Insert(3, WrapInNavigation(Resolver.Resolve<RewardsPage>()));
            InvokeTabsChanged();
        });
    }

    public void SetLoggedOutTabbar(LoginPage page)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Children[0] = WrapInNavigation(page);
            // Removes the rewards tab at index 3, leaving the more tab at index 3.
            Children.RemoveAt(3);
            this.CurrentPage = Children[0];
            InvokeTabsChanged();
        });
    }

    public void SetInitialStateFromTerms()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            UpdateTabVisibility(false);
            TabBarIsVisible = true;
            // Drops the terms page at index 0, which shifts the account tab to index 0 so it can
            // be selected.
            Children.RemoveAt(0);
            this.CurrentPage = Children[0];

            InvokeTabsChanged();
        });
    }

    // This method will always wrap the provided page into a new navigation page
    private NavigationPage WrapInNavigation(Page page)
    {
        // Copies icon, title and background onto the wrapper because the tab bar reads them from
        // the direct child.
        var navPage = new NavigationPage(page)
        {
            IconImageSource = page.IconImageSource,
            Title = page.Title,
            BackgroundColor = page.BackgroundColor,
        };

        return navPage;
    }

    /// <summary>
    /// Does nothing when there is no handler or the platform view is not an
    /// ExtendedTabbedPageRenderer.
    /// </summary>
    private void UpdateTabVisibility(bool hideTabs)
    {
        (this.Handler?.PlatformView as ExtendedTabbedPageRenderer)?.UpdateTabVisibility(hideTabs);
    }

    private void InvokeTabsChanged()
    {
        TabsChanged?.Invoke(this, EventArgs.Empty);
    }
}
