/*
 * Supplies a view's height request from a boolean: true gives -1, which Xamarin.Forms treats as
 * "no explicit height" so the view sizes itself, and false gives 0, which collapses it.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    public class BoolToHeightHiddenDetailViewContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type throws on this cast.
            var isVisible = (bool)value;

            double heightRequest;

            if (isVisible)
            {
                heightRequest = -1;
            }
            else
            {
                heightRequest = 0;
            }

            return heightRequest;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
