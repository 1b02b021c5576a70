/*
 * A ScrollView with a bindable ScrollEnabled flag that starts true and binds two-way by default;
 * this class only stores the flag and does not itself block or allow scrolling.
 */
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class CustomScrollView : ScrollView
    {
        public static readonly BindableProperty ScrollEnabledProperty =
    BindableProperty.Create (propertyName: "ScrollEnabled",
                             returnType: typeof (bool),
                             declaringType: typeof (CustomScrollView),
                             defaultValue: true, defaultBindingMode: BindingMode.TwoWay);

        public bool ScrollEnabled
        {
            get { return (bool)GetValue(ScrollEnabledProperty); }
            set { SetValue(ScrollEnabledProperty, value); }
        }
    }
}
