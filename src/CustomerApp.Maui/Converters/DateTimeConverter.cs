/*
 * Formats a DateTime by passing it, together with a DateTimeFormat given as the converter
 * parameter, to DateTimeHelper.DateOutput. If the value is not a DateTime or the parameter is not
 * that enum, null is returned, and ConvertBack also returns null.
 */
using System;
using System.Globalization;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not DateTime date)
                return null;

            if (parameter is not DateTimeFormat format)
                return null;

            return DateTimeHelper.DateOutput(date, format);
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
