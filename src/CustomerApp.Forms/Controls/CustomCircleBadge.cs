using Xamarin.Forms;

namespace CustomerApp.Controls
{
    /// <summary>
    /// A BoxView with a bindable corner radius. The 0.0 default means square corners.
    /// </summary>
    public class CustomCircleBadge : BoxView
    {
        public static readonly BindableProperty BadgeCornerRadiusProperty =
        BindableProperty.Create("BadgeCornerRadius", typeof(double), typeof(CustomCircleBadge), 0.0, BindingMode.TwoWay);
        public double BadgeCornerRadius
        {
            get { return (double)GetValue(BadgeCornerRadiusProperty); }
            set { SetValue(BadgeCornerRadiusProperty, value); }
        }


    }
}
