// Working replacement of the company framework's NumberExtensions, written from its callers.
using System.Globalization;

namespace MTUnity.Utils
{
    public static class NumberExtensions
    {
        private static readonly string[] Suffixes = { "", "K", "M", "B" };

        /// <summary>
        /// The number with thousands separators ("1,234") when it has at most maxDigits digits;
        /// a longer number is shortened to thousands, millions or billions ("1,234K").
        /// </summary>
        public static string FormatNum(this int value, int maxDigits)
        {
            long n = value;
            int suffix = 0;
            while (maxDigits > 0 && DigitCount(n) > maxDigits && suffix < Suffixes.Length - 1)
            {
                n /= 1000;
                suffix++;
            }
            return n.ToString("N0", CultureInfo.InvariantCulture) + Suffixes[suffix];
        }

        /// <summary>A count as shown on an item: "x5".</summary>
        public static string FormatXNum(this int value)
        {
            return "x" + value.ToString(CultureInfo.InvariantCulture);
        }

        private static int DigitCount(long n)
        {
            if (n < 0) n = -n;
            int digits = 1;
            while (n >= 10)
            {
                n /= 10;
                digits++;
            }
            return digits;
        }
    }
}
