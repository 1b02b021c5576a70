/*
 * Turns a bool into a grid row or column size: true sizes it to its content (Auto) and false
 * collapses it to zero height, hiding it. Non-bool input gives null, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using Microsoft.Maui;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class BoolToGridHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not bool condition) return null;

            return condition ? new GridLength(1, GridUnitType.Auto) : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
