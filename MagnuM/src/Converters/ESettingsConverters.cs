/*
 * Holds two one-way converters that turn settings enums into localized labels from
 * Strings.General: EScheduleTypeConverter covers the schedule kind of an autorun entry, and
 * EUnitsConverter covers a setting's unit.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.Enums;
    using Strings = MagnuM.Resources.Strings;

    using Xamarin.Forms;

    /// <summary>
    /// Converter Распознавания типа Расписания.
    /// </summary>
    public class EScheduleTypeConverter : IValueConverter
    {
        #region Открытые методы

        /// <summary>
        /// Maps Warming, Cooling and ByTime to their schedule captions; the value must be a boxed
        /// EAutorunType.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value fails on this unboxing cast before the switch runs.
            switch ((EAutorunType)value)
            {
                case EAutorunType.Warming:
                    return Strings.General.ScheduleWarming;

                case EAutorunType.Cooling:
                    return Strings.General.ScheduleCooling;

                case EAutorunType.ByTime:
                    return Strings.General.ScheduleTime;

                default:
                    // Any other EAutorunType value, including an undefined numeric one, raises
                    // ArgumentException with the value's text in the message.
                    throw new ArgumentException("incorrect convertation parameter (" + (value != null ? value.ToString() : null) + ")", "value");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Converter распознавания Units в строке Settings.
    /// </summary>
    public class EUnitsConverter : IValueConverter
    {
        #region Открытые методы

        /// <summary>
        /// Конвертация описания Units.
        /// </summary>
        /// <param name="value">
        /// Значение.
        /// </param>
        /// <param name="targetType">
        /// Тип конвертации.
        /// </param>
        /// <param name="parameter">
        /// Параметр.
        /// </param>
        /// <param name="culture">
        /// Культура.
        /// </param>
        /// <returns>
        /// Описание units.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each of the seven listed units maps to its own resource string; a null value fails
            // on this cast.
            switch ((ESettingsUnits)value)
            {
                case ESettingsUnits.Degrees:
                    return Strings.General.Degrees;

                case ESettingsUnits.Kilometers:
                    return Strings.General.Kilometers;

                case ESettingsUnits.Percent:
                    return Strings.General.Percent;

                case ESettingsUnits.Minutes:
                    return Strings.General.Minutes;

                case ESettingsUnits.Celsius:
                    return Strings.General.Celsius;

                case ESettingsUnits.Volts:
                    return Strings.General.Volts;

                case ESettingsUnits.Seconds:
                    return Strings.General.Seconds;

                default:
                    // Units not listed above end up here and raise ArgumentException, so a new
                    // ESettingsUnits member needs its own case.
                    throw new ArgumentException("incorrect convertation parameter (" + (value != null ? value.ToString() : null) + ")", "value");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
