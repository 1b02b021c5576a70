/*
 * Carries a title, two detail strings, a CSS URL string and a Xamarin.Forms ImageSource picture,
 * with no logic.
 */
using Xamarin.Forms;

namespace CustomerApp.Model
{
    class HappyEventDetailModel
    {
        public string Title { get; set; }
        public string Detail { get; set; }
        public string Detail2 { get; set; }
        public string CssUrl { get; set; }
        public ImageSource Picture { get; set; }
    }
}
