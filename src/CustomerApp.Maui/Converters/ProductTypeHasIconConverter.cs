/*
 * Reports whether a product type has an icon, giving true for the seven listed types and false for
 * any other value. Input that is not a ProductType gives null rather than false.
 */
using System;
using System.Globalization;
using CustomerApp.Enums;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class ProductTypeHasIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not ProductType productType)
                return null;

            // This list is kept separately from ProductTypeIconConverter, which also returns a
            // placeholder image for Unknown. A type added to one converter needs checking in the
            // other.
            switch (productType)
            {
                case ProductType.ServicePlan:
                case ProductType.AutocareWarranty:
                case ProductType.DranoroSupport:
                case ProductType.Tracker:
                case ProductType.VehicleShortfallInsurance:
                case ProductType.ProtectCarCare:
                case ProductType.AftercareWarranty:
                    return true;
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
