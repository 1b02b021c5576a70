/*
 * Builds a HybridWebView on first appearance from the view model's custom data and URL. An
 * injected script adds a style that hides elements with the mobile-app class. The view's
 * dismiss-popup and connection properties bind to the view model, and each navigation calls
 * WebviewNavigated. Back presses close the page through CloseCommand when the web view has no
 * history to go back to; otherwise default handling applies.
 */
using System.Diagnostics.CodeAnalysis;
using CustomerApp.Controls;
using CustomerApp.Extensions;
using CustomerApp.Handlers.ImageSource;
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

[SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = "<Pending>")]
public partial class CustomWebviewPage
{
    private HybridWebView? _webView;

    public CustomWebviewPage(CustomWebviewViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override bool OnBackButtonPressed()
    {
        if (webViewGrid.Children.Count > 0)
        {
            if (_webView != null)
            {
                // Returning true consumes the back press so only CloseCommand runs.
                if (!_webView.CanGoBack)
                {
                    ((CustomWebviewViewModel)BindingContext).CloseCommand.ExecuteAsync(null).SafeFireAndForget();
                    return true;
                }
            }
        }

        return base.OnBackButtonPressed();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (_webView == null)
        {
            var vm = ((CustomWebviewViewModel)BindingContext);
            // Marks the view model busy before the page starts loading.
            vm.IsBusy = true;
            
            _webView = new HybridWebView(vm.CustomData, true,
                "document.head.insertAdjacentHTML(\"beforeend\", `<style>.mobile-app { display: none !important }</style>`);")
            {
                Source = vm.Url
            };
            
            _webView.SetBinding(HybridWebView.ShowDismissPopupProperty, nameof(CustomWebviewViewModel.ShowDismissPopup));
            _webView.SetBinding(HybridWebView.IsConnectedProperty, nameof(CustomWebviewViewModel.IsConnected));
            webViewGrid.Children.Add(_webView);
        }

        // The handler is attached on every appearance, not only when the view is first built.
        _webView.Navigated += WebView_Navigated;
    }

    protected override void OnDisappearing()
    {
        // The handler is detached only when BlockWebviewDestroy is false.
        if (_webView != null && !_webView.BlockWebviewDestroy)
        {
            _webView.Navigated -= WebView_Navigated;
        }


        base.OnDisappearing();
    }

    private void WebView_Navigated(object? sender, WebNavigatedEventArgs e)
    {
        (BindingContext as CustomWebviewViewModel)?.WebviewNavigated();
    }
}
