namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.Enums;

    using Xamarin.Forms;

    /// <summary>
    /// Maps an EPinCodeStatus to one of three values of type T set on the converter, such as colors
    /// or image names, for PIN entry feedback.
    /// </summary>
    public sealed class PinCodeStatusConverter<T> : IValueConverter
    {
        public T DefaultValue { get; set; }

        public T CorrectStatusValue { get; set; }

        public T IncorrectStatusValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed EPinCodeStatus; null throws on this cast.
            switch ((EPinCodeStatus)value)
            {
                case EPinCodeStatus.Correct:
                    return this.CorrectStatusValue;
                case EPinCodeStatus.Incorrect:
                    return this.IncorrectStatusValue;
                // Every status other than Correct and Incorrect returns DefaultValue.
                default:
                    return this.DefaultValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
