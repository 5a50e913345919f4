namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    /// <summary>
    /// Gives the key icon for the ignition state: lit when on, inactive when off.
    /// </summary>
    public class BoolToKeyImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? "top_menu_key" : "ic_key_inactive";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
