/*
 * Gives the image file name for a product type's icon. Unknown, Tracker and
 * VehicleShortfallInsurance share a placeholder image, and any other value, or input that is not a
 * ProductType, gives null.
 */
using System;
using System.Globalization;
using CustomerApp.Enums;
using CustomerApp.Helpers;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class ProductTypeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not ProductType productType)
                return null;

            // Only these eight values name an image. An enum value without an arm returns null, so
            // no image is set.
            return productType switch
            {
                ProductType.ServicePlan => "spanner_icon_white.png",
                ProductType.AutocareWarranty => "autocare_icon_white.png",
                ProductType.DranoroSupport => "dranoro_icon_yellow.png",
                ProductType.ProtectCarCare => "car_icon_yellow.png",
                ProductType.AftercareWarranty => "spanner_icon_yellow.png",
                ProductType.Unknown => "product_placeholder.png",
                ProductType.Tracker => "product_placeholder.png",
                ProductType.VehicleShortfallInsurance => "product_placeholder.png",
                _ => null
            };
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
