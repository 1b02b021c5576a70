/*
 * Formats a count of months as a phrase such as "2 years and 3 months", joining the words with
 * non-breaking spaces so the phrase does not wrap inside itself. A static Instance is exposed for
 * reuse.
 */
using System;
using System.Globalization;
using System.Text;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class DateSpanConverter : IValueConverter
    {
        public static DateSpanConverter Instance { get; } = new();

        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            StringBuilder builder = new();
            // Non-int or non-positive input is returned unchanged, so 0, -3 or a string passes
            // through as is.
            if (value is not int months || months <= 0)
                return value;
            
            // Years
            if (months >= 12)
            {
                var years = months / 12;
                if (years == 1)
                    builder.Append("1\u00A0year");
                else
                    builder.Append(years).Append("\u00A0years");
                // Keeps only the remainder: 27 months gives 2 years and leaves 3 months, while 24
                // leaves 0 and returns "2 years" alone.
                months -= years * 12;
            }

            // Months
            if (months <= 0) return builder.ToString();
            // The joining word is added only when a years part was written, so 5 gives just "5
            // months".
            if (builder.Length > 0)
                builder.Append("\u00A0and\u00A0");

            if (months == 1)
                builder.Append("1\u00A0month");
            else
                builder.Append(months).Append("\u00A0months");

            return builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
