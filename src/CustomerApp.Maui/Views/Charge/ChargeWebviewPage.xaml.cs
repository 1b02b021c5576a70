/*
 * Hosts a web view and relays its navigation events to the view model. URLs matching the session
 * path hand their trailing part to SetSessionId, and each navigation that does not fail triggers
 * WebviewNavigated.
 */
using System.Text.RegularExpressions;
using CustomerApp.ViewModels.Charge;

namespace CustomerApp.Views.Charge;

public partial class ChargeWebviewPage : BasePage
{
	private readonly ChargeWebviewViewModel _viewModel;
	public ChargeWebviewPage(ChargeWebviewViewModel vm)
	{
		InitializeComponent();
		BindingContext = _viewModel = vm;
	}

	private void WebView_OnNavigating(object sender, WebNavigatingEventArgs e)
	{
		// For example, ".../pay/session/3f-a1/receipt/done" captures "receipt/done"; URLs that do
		// not match are ignored.
		const string pattern = @"/pay/session/[a-fA-F0-9-]+/(.+)$";
		var match = Regex.Match(e.Url, pattern);

		if (!match.Success)
		{
			return;
		}

		var matchValue = match.Groups[1].Value;
		
		_viewModel.SetSessionId(matchValue);
	}
	private void WebViewNavigated(object? sender, EventArgs e)
	{
		if (e is WebNavigatedEventArgs { Result: WebNavigationResult.Failure })
		{
			return;
		}
		
		(BindingContext as ChargeWebviewViewModel)?.WebviewNavigated();
	}
}
