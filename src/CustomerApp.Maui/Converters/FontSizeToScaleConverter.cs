/*
 * Shrinks a bound size on narrow displays by multiplying the value by a factor chosen from the
 * main display's width-to-height ratio. The display is read again on every conversion.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Devices;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters;

public class FontSizeToScaleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return 0;
        }

        double scaleFactor = GetScalingFactor();

        // The value must be a boxed double, because the cast throws for any other type, such as an
        // int.
        return (double)value * scaleFactor;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    private double GetScalingFactor()
    {
        var displayInfo = DeviceDisplay.MainDisplayInfo;
        var aspectRatio = displayInfo.Width / displayInfo.Height;
        var scale = 1.0;

        // For example, 1080 by 2400 gives 0.45 and a factor of 0.95, 1080 by 2520 gives about 0.43
        // and 0.85, and any ratio from 0.46 upward keeps 1.0.
        if (aspectRatio < 0.45)
        {
            scale = 0.85;
        }
        else if (aspectRatio is >= 0.45 and < 0.46)
        {
            scale = 0.95;
        }
        else
        {
            scale = 1.0;
        }

        return scale;
    }
}
