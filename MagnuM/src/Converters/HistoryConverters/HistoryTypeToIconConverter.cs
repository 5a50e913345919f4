/*
 * Picks the icon resource name for a history entry from its EHistoryType: Alarming, Service and
 * Information each get their own icon.
 */
namespace MagnuM.Converters.HistoryConverters
{
    using System;
    using System.Globalization;

    using MagnuM.Enums;

    using Xamarin.Forms;

    class HistoryTypeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-enum or null input fails on this cast.
            switch ((EHistoryType) value)
            {
                case EHistoryType.Alarming:
                    return "history_alert_message";

                case EHistoryType.Service:
                    return "history_service_message";

                case EHistoryType.Information:
                    return "history_info_message";

                default:
                    // Any other history type throws instead of falling back to a default icon.
                    throw new ArgumentException("wrong type enum");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
