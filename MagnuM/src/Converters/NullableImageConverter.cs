/*
 * Picks between two image names set in XAML based only on whether the bound value is null; the
 * value itself is not used.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    /// <summary>
    /// Gives OrdinalImage for a value and NullableImage for null.
    /// </summary>
    public class NullableImageConverter : IValueConverter
    {
        public string OrdinalImage { get; set; }

        public string NullableImage { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string or zero still counts as a value and gives OrdinalImage.
            return value != null ? OrdinalImage : NullableImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
