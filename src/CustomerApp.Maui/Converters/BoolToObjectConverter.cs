/*
 * Chooses between two values set on the converter, TrueValue or FalseValue, according to a bool
 * binding. Both stay null unless set, non-bool input gives null, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class BoolToObjectConverter : IValueConverter
    {
        public object TrueValue { get; set; }
        public object FalseValue { get; set; }
    
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not bool condition) return null;

            return !condition ? FalseValue : TrueValue;
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
