/*
 * A WebView subclass that adds nothing; its constructor is empty.
 */
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class CustomWebViewPDF:WebView
    {
        public CustomWebViewPDF()
        {

        }
    }
}
