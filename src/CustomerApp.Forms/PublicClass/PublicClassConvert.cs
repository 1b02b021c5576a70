// Missing own type: number, money and date formatting for what the screens show (Thai Buddhist years, baht amounts).
using System;
using System.Globalization;

namespace CustomerApp.PublicClass
{
    public static partial class PublicClassConvert
    {
        static readonly CultureInfo En = CultureInfo.InvariantCulture;

        static bool TryNumber(string text, out decimal value)
        {
            return decimal.TryParse((text ?? "").Replace(",", "").Trim(), NumberStyles.Number, En, out value);
        }

        public static string TextCommaInt(string text)
        {
            return TryNumber(text, out var value) ? value.ToString("#,##0", En) : "";
        }

        public static long ChangeToNumeric(string text)
        {
            return TryNumber(text, out var value) ? (long)value : 0;
        }

        public static string StringToMoney(string text)
        {
            return TryNumber(text, out var value) ? value.ToString("#,##0.##", En) : text;
        }

        public static string StringToMoneyMinDotTwo(string text)
        {
            return TryNumber(text, out var value) ? value.ToString("#,##0.00", En) : text;
        }

        public static string ConvertToCrisDatetimeStart(DateTime date)
        {
            return date.Date.ToString("yyyy-MM-dd HH:mm:ss", En);
        }

        public static string ConvertToCrisDatetimeEnd(DateTime date)
        {
            return date.Date.AddDays(1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", En);
        }

        public static string ConvertDateNumThaiYear(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("dd/MM/", En) + (date.Value.Year + 543) : "-";
        }

        public static string ConvertDateNumThaiYearAndTime(DateTime? date)
        {
            return date.HasValue ? ConvertDateNumThaiYear(date) + date.Value.ToString(" HH:mm", En) : "-";
        }
    }

    // The same conversions called as extensions on the text (`amount.StringToMoney()`), where PublicClassConvert is called by name.
    public static class PublicClassConvertExtension
    {
        public static string TextCommaInt(this string text) => PublicClassConvert.TextCommaInt(text);
        public static long ChangeToNumeric(this string text) => PublicClassConvert.ChangeToNumeric(text);
        public static string StringToMoney(this string text) => PublicClassConvert.StringToMoney(text);
        public static string StringToMoneyMinDotTwo(this string text) => PublicClassConvert.StringToMoneyMinDotTwo(text);
    }
}
