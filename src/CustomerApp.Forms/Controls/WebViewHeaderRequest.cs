// Missing own control: a web view that sends the headers it is given with each request (WebViewLanding).
using System.Collections.Generic;
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class WebViewHeaderRequest : WebView
    {
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public void SetHeader(string key, string value) => Headers[key] = value;

        public void SetHeader2(string key, string value) => Headers[key] = value;

        public void SetHeader3(string key, string value) => Headers[key] = value;

        public void SetHeader4(string key, string value) => Headers[key] = value;
    }
}
