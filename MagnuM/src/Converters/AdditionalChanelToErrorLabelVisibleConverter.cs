using System;
using System.Globalization;
using MagnuM.ProjConstants;
using Xamarin.Forms;

namespace MagnuM.Converters
{
    /// <summary>
    /// Shows the channel name error label only for a name longer than
    /// AppConstants.ADDITIONAL_CHANNEL_LENGTH characters.
    /// </summary>
    public class AdditionalChanelToErrorLabelVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value != null ? value.ToString() : null;

            return !string.IsNullOrEmpty(val) && val.Length > AppConstants.ADDITIONAL_CHANNEL_LENGTH;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
