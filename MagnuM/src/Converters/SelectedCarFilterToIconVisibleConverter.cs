/*
 * Reports whether the bound CarInfo is the one given as the converter parameter, giving true to
 * show the selected-filter icon.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.Objects;

    using Xamarin.Forms;

    public class SelectedCarFilterToIconVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (CarInfo)value;
            var controlId = (CarInfo)parameter;

            // Uses CarInfo's == operator; a value or parameter of another type throws
            // InvalidCastException on the casts above.
            return val == controlId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
