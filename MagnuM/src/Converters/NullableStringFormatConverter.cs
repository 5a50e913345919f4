namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.ProjConstants;

    using Xamarin.Forms;

    /// <summary>
    /// Formats the value with the format string given as parameter, or "n/a" for null.
    /// </summary>
    public class NullableStringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return AppConstants.DATA_NOT_AVAILABLE;

            return string.Format((string)parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
