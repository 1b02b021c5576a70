/*
 * Lets a label's style be set by resource key: assigning the attached Styler value looks that key
 * up in the application's resources and applies the Style found there.
 */
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class BindableLabelStyler
    {
        public static readonly BindableProperty StylerProperty = BindableProperty.CreateAttached(
            propertyName: "Styler",
            returnType: typeof(string),
            declaringType: typeof(BindableLabelStyler),
            propertyChanged: HandleStylerPropertyChanged);

        public static string GetStyler(BindableObject bindable)
        {
            return (string)bindable.GetValue(StylerProperty);
        }

        public static void SetStyler(BindableObject bindable, string value)
        {
            bindable.SetValue(StylerProperty, value);
        }

        private static void HandleStylerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only labels are restyled; on any other bindable object the value is stored but
            // changes nothing.
            if (bindable is Label label)
            {
                string stylerText = (string)newValue;

                // Apply the application style whose key is the new value
                label.Style = (Style)Application.Current.Resources[stylerText];
            }
        }
    }
}
