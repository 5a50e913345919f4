/*
 * Returns true, showing an error label, only when the value's string form is longer than 25
 * characters. Any characters are allowed, and null or empty input returns false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MagnuM.Converters.AddSystemConverters
{
    public class NameToErrorLabelVisibleConverter : IValueConverter
    {
        private static readonly int MAX_LENGTH = 25;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value != null ? value.ToString() : null;

            if (string.IsNullOrEmpty(val))
                return false;

            // Example: 25 characters give false and 26 give true.
            if (val.Length > MAX_LENGTH)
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
