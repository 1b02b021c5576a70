/*
 * A NavigationPage subclass whose only constructor passes the start page to the base.
 */
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage(Page startupPage) : base(startupPage)
        {

        }
    }
}
