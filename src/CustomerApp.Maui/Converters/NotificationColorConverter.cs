/*
 * Gives the accent color for a notification icon type by looking up a named color in the app
 * resources through ResourceHelper.Get. Each icon type has its own resource key. Marketing,
 * Unknown, any value without an arm of its own and any input that is not a NotificationIcon all
 * fall back to "Primary". ConvertBack returns null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class NotificationColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is NotificationIcon type)
            {
                // The discard arm covers enum values without their own arm, including any number
                // cast to the enum.
                return type switch
                {
                    NotificationIcon.Spanner => ResourceHelper.Get<Color>("ACPurple"),
                    NotificationIcon.Mot => ResourceHelper.Get<Color>("DashMagenta"),
                    NotificationIcon.PiggyBank => ResourceHelper.Get<Color>("ACTeal"),
                    NotificationIcon.Tyre => ResourceHelper.Get<Color>("ACBlue700"),
                    NotificationIcon.Rewards => ResourceHelper.Get<Color>("ACYellow"),
                    NotificationIcon.SingleDocument => ResourceHelper.Get<Color>("ACOrange"),
                    NotificationIcon.CircledTick => ResourceHelper.Get<Color>("ACGreen"),
                    NotificationIcon.Csi => ResourceHelper.Get<Color>("ACBlueGrey"),
                    NotificationIcon.Marketing => ResourceHelper.Get<Color>("Primary"),
                    NotificationIcon.Unknown => ResourceHelper.Get<Color>("Primary"),
                    _ => ResourceHelper.Get<Color>("Primary"),
                };
            }

            // Null or a value of another type also gets the primary color, where most converters
            // here return null.
            return ResourceHelper.Get<Color>("Primary");
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
