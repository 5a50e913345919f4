/*
 * Returns true, showing an error label, when a non-empty value has a character other than ASCII
 * letters, digits, '-', '/' or '.', or is longer than 50 characters. Null or empty input returns
 * false.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace MagnuM.Converters.AddSystemConverters
{
    public class AdresServerToErrorLabelVisibleConverter : IValueConverter
    {
        private static readonly Regex REGEX = new Regex("^[a-zA-Z0-9\\-\\/\\.]+$");
        private static readonly int MAX_LENGTH = 50;
        public object Convert(object val, Type targetType, object parameter, CultureInfo culture)
        {
            var value = val != null ? val.ToString() : null;

            if (string.IsNullOrEmpty(value))
                return false;

            // Example: "a b" fails the pattern because of the space, and a value of 51 valid
            // characters fails the length check.
            if (!REGEX.IsMatch(value) || value.Length > MAX_LENGTH)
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
