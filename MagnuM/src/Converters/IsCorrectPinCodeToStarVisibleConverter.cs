/*
 * Returns whether a PIN entry is longer than the length passed as the converter parameter, e.g. to
 * show the star at one position.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    class IsCorrectPinCodeToStarVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a boxed int and is cast before the null check, so a missing
            // parameter throws even when the value is null.
            var length = (int) parameter;

            if (value == null) return false;

            var val = value.ToString();

            // Example: "12" with parameter 1 gives true, with parameter 2 gives false.
            return val.Length > length;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
