/*
 * Picks the image file for a gift option from its Code. It falls back to the all-gifts image when
 * the value is not a GiftOption or the code is not listed.
 */
using System;
using System.Globalization;
using CustomerApp.Models.Gift;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace CustomerApp.Converters
{
    public class GiftToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not GiftOption giftOption)
                return "all_gifts.png";
            
            // Codes are matched exactly, including case, so "WaterBottle" falls through to the
            // default image.
            return giftOption.Code switch
            {
                "waterbottle" => "water_bottles.png",
                "coffeecup" => "coffee_cups.png",
                "jutebag" => "jute_bags.png",
                "kidsbank" => "kids_banks.png",
                "sunglasses" => "sunglasses.png",
                "rfidcase" => "key_security_cases.png",
                _ => "all_gifts.png"
            };
        }
        
        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
