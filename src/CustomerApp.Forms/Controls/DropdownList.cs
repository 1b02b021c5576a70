// Missing own control: a picker with the look settings its renderer read (border, Android icon, item font size, padding).
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class DropdownList : Picker
    {
        public FontAttributes FontAttributes { get; set; }

        public double BorderWidth { get; set; }

        public string AndroidRightIcon { get; set; }

        public double AndroidItemFontSize { get; set; }

        public Thickness AndroidPadding { get; set; }
    }
}
