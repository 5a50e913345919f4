namespace MagnuM.Converters.HistoryConverters
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    /// <summary>
    /// Gives the date label line height: the cell's usual height with a date, 0 without.
    /// </summary>
    public class HasDateToLineHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Device.OnPlatform(6d, 1.5, 6d) : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
