/*
 * Page defined wholly in XAML; the code only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    public partial class WebViewCustom : ContentPage
    {
        public WebViewCustom()
        {
            InitializeComponent();
        }
    }
}
