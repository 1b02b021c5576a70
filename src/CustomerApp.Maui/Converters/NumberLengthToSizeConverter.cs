/*
 * Picks a font size from the length of a value's string form, so that longer numbers get smaller
 * text. Up to two characters gives 34, and three to six characters give 24, 22, 20 and 16.
 */
using System;
using System.Globalization;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters;

public class NumberLengthToSizeConverter : IValueConverter
{
    public int DefaultSize { get; set; } = 34;
    
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not null)
        {
            // For example, 1500 has four characters and gives 22. A sign or separator also counts,
            // so -100 gives 22 too.
            switch (value.ToString()?.Length)
            {
                // Lengths up to two return a fixed 34, even when DefaultSize has been changed.
                case 0:
                    return 34;
                case 1:
                    return 34;
                case 2:
                    return 34;
                case 3:
                    return 24;
                case 4:
                    return 22;
                case 5:
                    return 20;
                case 6:
                    return 16;
                default:
                    // Seven or more characters, like null input, return DefaultSize, which is 34
                    // unless set.
                    return DefaultSize;
            }
        }

        return DefaultSize;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        return null;
    }
}
