/*
 * Maps a bool binding to one of two settable colors, black for true and white for false unless
 * overridden in XAML. Non-bool input, including null, gives null, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class BoolToColorConverter : IValueConverter
    {
        public Color TrueColor { get; set; } = Colors.Black;
        public Color FalseColor { get; set; } = Colors.White;

        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not bool condition) return null;

            return !condition ? FalseColor : TrueColor;
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
