/*
 * Holds one menu box's index, label, tap handler, icon and text colour for a Xamarin.Forms layout.
 */
using System;
using Xamarin.Forms;

namespace CustomerApp.Model
{
    class MenuBoxModel
    {
        public int Index { get; set; }
        public string Text { get; set; }
        public TapGestureRecognizer BoxClick { get; set; }
        public ImageSource Icon { get; set; }
        public Color TextColor { get; set; }
    }
}
