// Missing own type: turns a phone number as written (digits, dashes, keypad letters) into the number the dialler calls.
using System.Text;

namespace CustomerApp
{
    public static class PhonewordTranslator
    {
        static readonly string[] Keys = { "ABC", "DEF", "GHI", "JKL", "MNO", "PQRS", "TUV", "WXYZ" };

        public static string ToNumber(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return null;
            var number = new StringBuilder();
            foreach (var c in raw.Trim().ToUpperInvariant())
            {
                if (char.IsDigit(c) || c == '+')
                    number.Append(c);
                else if (c != '-' && c != ' ')
                {
                    var key = System.Array.FindIndex(Keys, k => k.IndexOf(c) >= 0);
                    if (key < 0)
                        return null;
                    number.Append((char)('2' + key));
                }
            }
            return number.ToString();
        }
    }
}
