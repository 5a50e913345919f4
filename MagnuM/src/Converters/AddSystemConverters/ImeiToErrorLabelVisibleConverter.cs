/*
 * Returns true to show an error label when a non-empty value contains anything other than digits,
 * '-' or '/', or when its length is outside 15 to 18. Null or empty input returns false.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace MagnuM.Converters.AddSystemConverters
{
    public class ImeiToErrorLabelVisibleConverter : IValueConverter
    {
        private static readonly Regex REGEX = new Regex("^[0-9\\-\\/]+$");
        private static readonly int MIN_LENGTH = 15;
        private static readonly int MAX_LENGTH = 18;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value != null ? value.ToString() : null;

            if (string.IsNullOrEmpty(val))
                return false;

            // The length counts separators too: "123456789012345" (15 characters) gives false,
            // while 14 digits or 19 characters give true.
            if (!REGEX.IsMatch(val) || val.Length < MIN_LENGTH || val.Length > MAX_LENGTH)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only one-way bindings work, because ConvertBack throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
