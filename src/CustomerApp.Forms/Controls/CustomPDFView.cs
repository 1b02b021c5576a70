/*
 * A WebView with an extra bindable string Uri, null by default and two-way by default; this class
 * does not load the Uri into Source itself.
 */
using System;
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class CustomPDFView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create<CustomPDFView, string>(p => p.Uri, default(string), BindingMode.TwoWay);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
