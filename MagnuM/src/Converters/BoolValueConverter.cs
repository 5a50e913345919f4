/*
 * Maps a bool binding value to one of two values of type T, set in XAML or by a subclass.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    /// <summary>
    /// Gives TrueValue or FalseValue for a bool.
    /// </summary>
    public class BoolValueConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws for null or for any value that is not a bool.
            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
