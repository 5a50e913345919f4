namespace MagnuM.Converters.HistoryConverters
{
    using System;
    using System.Globalization;

    using Strings = MagnuM.Resources.Strings;

    using Xamarin.Forms;

    /// <summary>
    /// Shows a history entry's date and time, or nothing for an entry without a date.
    /// </summary>
    public class DateTimeToHistroryDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString(Strings.General.TimeFormat) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
