// Missing own control: a Grid with rounded corners and a border, as the pages set it in XAML and code.
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class GridRadius : Grid
    {
        public static readonly BindableProperty RoundedCornerRadiusProperty =
        BindableProperty.Create("RoundedCornerRadius", typeof(double), typeof(GridRadius), 0.0);
        public double RoundedCornerRadius
        {
            get { return (double)GetValue(RoundedCornerRadiusProperty); }
            set { SetValue(RoundedCornerRadiusProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create("BorderColor", typeof(Color), typeof(GridRadius), Color.Transparent);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public static readonly BindableProperty BorderWidthProperty =
        BindableProperty.Create("BorderWidth", typeof(double), typeof(GridRadius), 0.0);
        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
    }
}
