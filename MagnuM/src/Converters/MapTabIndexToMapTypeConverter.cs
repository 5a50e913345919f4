/*
 * Turns the selected tab index into a TK.CustomMap MapType, so tabs 0, 1 and 2 switch between the
 * street, satellite and hybrid map views.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using TK.CustomMap;

    using Xamarin.Forms;

    public class MapTabIndexToMapTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = (int)value;
            switch (index)
            {
                case 0:
                    return MapType.Street;
                case 1:
                    return MapType.Satellite;
                case 2:
                    return MapType.Hybrid;
                // Any other index, including -1 or 3, falls back to the street view rather than
                // throwing.
                default:
                    return MapType.Street;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
