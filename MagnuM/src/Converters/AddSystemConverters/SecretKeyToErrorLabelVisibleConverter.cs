/*
 * Returns true to show an error label when a non-empty value holds anything other than ASCII
 * letters, digits, '-' or '/', or has fewer than 4 or more than 6 characters. Null or empty input
 * returns false.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace MagnuM.Converters.AddSystemConverters
{
    public class SecretKeyToErrorLabelVisibleConverter : IValueConverter
    {
        private static readonly Regex REGEX = new Regex("^[a-zA-Z0-9\\-\\/]+$");
        private static readonly int MIN_LENGTH = 4;
        private static readonly int MAX_LENGTH = 6;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value != null ? value.ToString() : null;

            if (string.IsNullOrEmpty(val))
                return false;

            // Example: "ab12" gives false, "ab1" is too short and "ab_12" fails the pattern, so
            // both give true.
            if (!REGEX.IsMatch(val) || val.Length < MIN_LENGTH || val.Length > MAX_LENGTH)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
