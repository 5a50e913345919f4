/*
 * Formats a fuel reading for display. A FuelValueModel gives its FuelValue, formatted with
 * Strings.General.EvenStringFormat, followed by the percent or liters unit text. Null, or any
 * other type, gives AppConstants.DATA_NOT_AVAILABLE.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.Enums;
    using MagnuM.Models;
    using MagnuM.ProjConstants;
    using Strings = MagnuM.Resources.Strings;

    using Xamarin.Forms;

    /// <summary>
    /// Shows a fuel level with its unit, e.g. "40%" or "40 l", or "n/a" for null.
    /// </summary>
    public class FuelLevelStringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is FuelValueModel fuel))
                return AppConstants.DATA_NOT_AVAILABLE;

            // Any unit other than Percentages gives the liters text.
            var unit = fuel.UnitMeasurement == EFuelUnitMeasurement.Percentages ? Strings.General.Percent : Strings.General.Liters;

            return string.Format(Strings.General.EvenStringFormat, fuel.FuelValue) + unit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
