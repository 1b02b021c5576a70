/*
 * Adds nothing to WebView beyond a separate type with an empty constructor.
 */
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class CustomWebview:WebView
    {
        public CustomWebview()
        {
			
        }
    }
}
