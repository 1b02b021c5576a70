/*
 * Colors a reminder's marker by its state using resource colors: orange when due soon, red when
 * overdue, grey when not set, and blue for any other state. Input that is not a ReminderType gives
 * null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class ReminderTypeToBoxViewColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not ReminderType type) return null;

            // The discard arm catches every state not listed above, so it gives blue.
            return type switch
            {
                ReminderType.DueSoon => ResourceHelper.Get<Color>("ACOrange"),
                ReminderType.Overdue => ResourceHelper.Get<Color>("ACRed"),
                ReminderType.NotSet => ResourceHelper.Get<Color>("ACGrey3"),
                _ => ResourceHelper.Get<Color>("ACBlue"),
            };
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
