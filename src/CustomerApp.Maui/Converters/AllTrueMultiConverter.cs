/*
 * Combines several bound values into one boolean that is true only when every value is a bool
 * equal to true; a non-bool value yields UnsetValue instead of false.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CustomerApp.Converters;

public class AllTrueMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // An empty array skips the loop and yields true.
        if (values == null || !targetType.IsAssignableFrom(typeof(bool))) return BindableProperty.UnsetValue;

        foreach (var value in values)
        {
            bool val;
            if (value is bool b)
                val = b;
            else
                return BindableProperty.UnsetValue;

            // Returns at the first false, so later values are never checked: [false, "x"] gives
            // false, but ["x", false] gives UnsetValue.
            if (val == false) return false;
        }

        return true;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        // Only a true value maps back, setting every source to true; for false, or any target that
        // cannot take a bool, null is returned.
        if (value is not bool val || targetTypes.Any(t => !t.IsAssignableFrom(typeof(bool))) || val == false) return null;

        return targetTypes
            .Select(t => (object)true)
            .ToArray();
    }
}
