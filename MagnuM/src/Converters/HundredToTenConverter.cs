/*
 * Formats a stored number at one tenth of its scale as text, for example 235.0 becomes "23.5" and
 * 0 becomes "0".
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    public class HundredToTenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double works here; a boxed int would throw InvalidCastException.
            var db = (double)value;

            var result = "0";

            if (db == 0)
            {
                result = "0";
            }
            else
            {
                // double.ToString() uses the current culture, so the decimal separator can be a
                // comma.
                result = (db / 10).ToString();
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
