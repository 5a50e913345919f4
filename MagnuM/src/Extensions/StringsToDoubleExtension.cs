/*
 * Parses a number with the en culture first, then ru, so both dot and comma decimals work. Failure
 * yields null, or 0 from StringsToDouble.
 */
using System.Globalization;

namespace MagnuM.Extensions
{
    public static class StringsToDoubleExtension
    {
        public static double? StringsToNullableDouble(this string str)
        {
            if (double.TryParse(str, NumberStyles.Float, new CultureInfo("en"), out var result))
            {
                return result;
            }

            // "1,5" fails under en because Float allows no group separator; ru then reads it as
            // 1.5.
            if (double.TryParse(str, NumberStyles.Float, new CultureInfo("ru"), out result))
            {
                return result;
            }

            return null;
        }

        public static double StringsToDouble(this string str)
        {
            return str.StringsToNullableDouble() ?? 0;
        }
    }
}
