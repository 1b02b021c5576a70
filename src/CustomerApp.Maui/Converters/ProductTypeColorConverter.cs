/*
 * Maps a product type to its brand color from the app resources. ServicePlan uses ACBlue700,
 * AutocareWarranty uses ACTeal, and DranoroSupport, ProtectCarCare and AftercareWarranty share
 * Primary. Types without an arm, such as Tracker, get a transparent color, so the colored element
 * shows no color. Input that is not a ProductType gives null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class ProductTypeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not ProductType productType)
                return null;

            return productType switch
            {
                ProductType.ServicePlan => ResourceHelper.Get<Color>("ACBlue700"),
                ProductType.AutocareWarranty => ResourceHelper.Get<Color>("ACTeal"),
                ProductType.DranoroSupport => ResourceHelper.Get<Color>("Primary"),
                ProductType.ProtectCarCare => ResourceHelper.Get<Color>("Primary"),
                ProductType.AftercareWarranty => ResourceHelper.Get<Color>("Primary"),
                _ => Colors.Transparent
            };
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
