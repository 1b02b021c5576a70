/*
 * Rewards tab page that hosts a web view. Back presses and successful navigations in that web view
 * are passed to the bound view model.
 */
using AsyncAwaitBestPractices;
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class RewardsPage : BaseTabPage, ITabPage
{
    public ImageSource SelectedImageSource { get; } = ImageSource.FromFile("star_icon_filled_grey.png");
    public ImageSource UnSelectedImageSource { get; } = ImageSource.FromFile("star_icon_grey.png");
    public RewardsPage(RewardsViewModel vm)
    {
        InitializeComponent();
        this.BindingContext = vm;
        this.IconImageSource = UnSelectedImageSource;
    }

    protected override bool OnBackButtonPressed()
    {

        // While the web view asks for a dismiss popup, the view model's alert runs without being
        // awaited. Returning true stops the default back navigation.
        if (webView.ShowDismissPopup)
        {
            (BindingContext as RewardsViewModel)?.PromptGoBackAlert().SafeFireAndForget();
            return true;
        }
        
        return base.OnBackButtonPressed();
    }

    private void WebViewNavigated(object sender, EventArgs e)
    {
        // Failed loads are not reported to the view model.
        if (e is WebNavigatedEventArgs { Result: WebNavigationResult.Failure })
            return;

        (this.BindingContext as RewardsViewModel)?.WebviewNavigated();
    }
}
