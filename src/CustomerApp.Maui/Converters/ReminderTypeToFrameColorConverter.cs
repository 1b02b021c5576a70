/*
 * Chooses a frame border color from a reminder state: orange for due soon, red for overdue and
 * ACGrey1 for not set. Any other state gets DefaultBorderColor, and input that is not a
 * ReminderType gives null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters;

public class ReminderTypeToFrameColorConverter : IValueConverter
{
    public ReminderTypeToFrameColorConverter()
    {
        // The default color is read from resources when the converter is built, so it holds the
        // resource value from that moment. Setting DefaultBorderColor in XAML replaces it.
        DefaultBorderColor = Helpers.ResourceHelper.Get<Color>("ACGrey1");
    }

    public Color DefaultBorderColor { get; set; }

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not CustomerApp.Enums.ReminderType type) return null;

        return type switch
        {
            Enums.ReminderType.DueSoon => Helpers.ResourceHelper.Get<Color>("ACOrange"),
            Enums.ReminderType.Overdue => Helpers.ResourceHelper.Get<Color>("ACRed"),
            Enums.ReminderType.NotSet => Helpers.ResourceHelper.Get<Color>("ACGrey1"),
            _ => DefaultBorderColor,
        };
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        return null;
    }
}
