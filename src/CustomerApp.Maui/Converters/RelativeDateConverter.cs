/*
 * Describes how long ago a date was in days, weeks or years. It counts whole calendar days from
 * today, so the time of day is ignored.
 */
using System;
using System.Globalization;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class RelativeDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not DateTime dateTime)
                return null;
            
            var today = DateTime.Today;
            var timespan = today - dateTime.Date;
            var totalDays = timespan.Days;
            
            // Today and any future date both read "Just now".
            if (totalDays <= 0)
                return "Just now";

            if (totalDays < 7)
            {
                return totalDays switch
                {
                    1 => "1 day ago",
                    _ => $"{totalDays} days ago"
                };
            }

            // Integer division rounds down, so 13 days reads "1 week ago", and 364 days is 52
            // weeks, which moves on to "1 year ago".
            var weeks = totalDays / 7;
            
            if (weeks < 52)
            {
                return weeks switch
                {
                    1 => "1 week ago",
                    _ => $"{weeks} weeks ago"
                };
            }

            // Years are counted in 52-week blocks, not calendar years: 730 days is 104 weeks,
            // which reads "2 years ago".
            var years = weeks / 52;
            return years switch
            {
                1 => "1 year ago",
                _ => $"{years} years ago"
            };
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
