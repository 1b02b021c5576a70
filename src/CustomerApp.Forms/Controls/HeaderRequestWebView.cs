// Missing own control: RemoveAccount's web view, the header-sending WebViewHeaderRequest under another name, opened by address.
namespace CustomerApp.Controls
{
    public class HeaderRequestWebView : WebViewHeaderRequest
    {
        public string Uri { get => (Source as Xamarin.Forms.UrlWebViewSource)?.Url; set => Source = value; }
    }
}
