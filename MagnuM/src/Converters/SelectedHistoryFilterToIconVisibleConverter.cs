/*
 * Reports whether the bound EHistoryType equals the filter passed as the converter parameter,
 * giving true to show that filter's check icon.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.Enums;

    using Xamarin.Forms;

    class SelectedHistoryFilterToIconVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (EHistoryType) value;
            // Both value and parameter must be non-null boxed EHistoryType values, or the casts
            // throw.
            var controlId = (EHistoryType) parameter;

            return val == controlId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
