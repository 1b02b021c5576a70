/*
 * Shows a search web page in a web view and adds a script that locks the page's viewport.
 */
namespace CustomerApp.Controls;

public sealed class SearchWebView : HybridWebView
{
	/// <summary>
	/// Adds a viewport meta tag to the first head element, which fixes the scale at 1.0 and turns
	/// off pinch zoom.
	/// </summary>
	const string DocumentEndScript = "var meta = document.createElement('meta');meta.name = 'viewport';meta.content = 'width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=no';var head = document.getElementsByTagName('head')[0];head.appendChild(meta);";
	public SearchWebView() : base(null, true, DocumentEndScript)
	{
		Source = new UrlWebViewSource
		{
			Url = Services.Api.LoggingHttpClientHandler.ServerAddress("https://www.selnevo.com/?utm_source=mobileApp&utm_medium=search-car&disable_enquire=1&mobile_app=true&utf8=%E2%9C%93")
		};
	}
}
