/*
 * Colors a track calendar day from its TrackDayInfoViewModel. The day chosen for track display
 * gets SelectionColor, other active days get ActiveColor, and everything else gets DefaultColor.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.ViewModels;

    using Xamarin.Forms;

    public sealed class TrackCalendarDayStateToColorConverter : IValueConverter
    {
        public Color ActiveColor { get; set; }

        public Color DefaultColor { get; set; }

        public Color SelectionColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The "as" cast lets null or any other object fall through to DefaultColor instead of
            // throwing.
            var trackDayInfoViewModel = value as TrackDayInfoViewModel;

            if (trackDayInfoViewModel == null)
                return this.DefaultColor;

            // Checked before IsActive so the selected day shows the selection color even when it
            // is also active.
            if (trackDayInfoViewModel.IsCurrentForTrackDisplay)
                return this.SelectionColor;

            return trackDayInfoViewModel.IsActive ? this.ActiveColor : this.DefaultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
