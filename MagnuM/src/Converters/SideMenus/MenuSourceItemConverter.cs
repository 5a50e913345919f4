namespace MagnuM.Converters.SideMenus
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    /// <summary>
    /// Gives a side menu text for an item id of type T.
    /// </summary>
    public abstract class MenuSourceItemConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((T)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected abstract string Convert(T val);
    }
}
