/*
 * Hosts a search web view in a tab and exposes selected and unselected tab icons. Header back
 * navigation follows the web view's history. Both the header back button and the device back
 * button step back through web pages before the page handles back itself.
 */
using CommunityToolkit.Maui.Behaviors;
using CustomerApp.Converters;
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class SearchScanPage : BaseTabPage, ITabPage
{
    public ImageSource SelectedImageSource { get; } = ImageSource.FromFile("search_icon_filled_grey.png");

    public ImageSource UnSelectedImageSource { get; } = ImageSource.FromFile("search_icon_grey.png");

    public SearchScanPage(SearchScanViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;

        IconImageSource = UnSelectedImageSource;

        // The header gets CanGoBack only when both values are true. For example, if the web view
        // can go back but ShowSearch is false, the header gets CanGoBack false.
        var multiBinding = new MultiBinding
        {
            Bindings = new List<BindingBase>
            {
                new Binding("CanGoBack", source: SearchWebView),
                new Binding("ShowSearch", source:vm),
            },
            Converter = new AllTrueMultiConverter()
        };

        SearchHeader.SetBinding(Components.Header.CanGoBackProperty, multiBinding);

        SearchHeader.BackClicked += () =>
        {
            SearchWebView.GoBack();
        };
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        SearchWebView.UpdateCookiesSettings();
    }

    /// <summary>
    /// Returning true consumes the press, so the page stays while web history remains; otherwise
    /// default handling applies.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        if (SearchWebView.CanGoBack)
        {
            SearchWebView.GoBack();
            return true;
        }
        return base.OnBackButtonPressed();
    }

    /// <summary>
    /// Lets the view model react after each web navigation.
    /// </summary>
    void SearchWebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
        (BindingContext as SearchScanViewModel)?.WebviewNavigated();
    }
}
