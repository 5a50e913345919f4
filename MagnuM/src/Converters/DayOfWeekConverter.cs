/*
 * Converts between a DayOfWeek and its localized full or abbreviated day name, in both directions;
 * the Abbreviated flag picks the name array for both.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    public sealed class DayOfWeekConverter : IValueConverter
    {
        #region Свойства

        public bool Abbreviated { get; set; }

        #endregion

        #region Открытые методы

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DayOfWeek) && Enum.IsDefined(typeof(DayOfWeek), value))
                throw new InvalidOperationException("incorrect value type");

            // Names come from the current culture, not from the culture argument the binding
            // passes in.
            var dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;

            if (this.Abbreviated)
                return dateTimeFormat.AbbreviatedDayNames[(int)value];

            return dateTimeFormat.DayNames[(int)value];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string))
                throw new InvalidOperationException("incorrect value type");

            var dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;

            var daysNames = this.Abbreviated ? dateTimeFormat.AbbreviatedDayNames : dateTimeFormat.DayNames;

            // Linear, case-sensitive exact match; it returns the int index, not a DayOfWeek, so
            // "Mon" gives 1.
            for (int i = 0; i < daysNames.Length; ++i)
            {
                if (daysNames[i] == (string)value)
                    return i;
            }

            throw new InvalidOperationException("incorrect value");
        }

        #endregion
    }
}
