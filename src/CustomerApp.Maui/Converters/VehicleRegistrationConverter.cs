/*
 * Formats a registration for display through VehicleRegistrationHelper.FormatRegistration, passing
 * a non-breaking space as the second argument. Null input reaches the helper as a null string, and
 * ConvertBack returns the value unchanged.
 */
using System;
using System.Globalization;
using CustomerApp.Helpers;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class VehicleRegistrationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return VehicleRegistrationHelper.FormatRegistration(value?.ToString(), "\u00A0");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
