/*
 * Draws a four-bar signal meter from disabled buttons in a four-by-four grid, with each bar taller
 * than the one to its left. ColoredDegreeCounts sets how many bars from the left are filled. The
 * OnPropertyChanged override recolours every bar in one batch whenever that value changes.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using MagnuM.Helpers;

namespace MagnuM.Controls
{
    public class SignalLevel : Grid
    {
        /// <summary>
        /// Null by default, which looks the same as the starting state the constructor sets up: all
        /// bars hollow with the weak border colour.
        /// </summary>
        public static readonly BindableProperty ColoredDegreeCountsProperty =
            BindableProperty.Create(nameof(ColoredDegreeCounts), typeof(byte?), typeof(SignalLevel), null);

        private const int SINAL_LEVEL_COUNTS = 4;

        public byte? ColoredDegreeCounts
        {
            get => (byte?)GetValue(ColoredDegreeCountsProperty);
            set => SetValue(ColoredDegreeCountsProperty, value);
        }

        private readonly List<Button> _degreeCollection;

        public SignalLevel()
        {
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
            _degreeCollection = new List<Button>(SINAL_LEVEL_COUNTS);

            // Device.OnPlatform picks 3 on iOS, 4 on Android and 0 elsewhere, and the bar widths
            // below use the same values.
            ColumnSpacing = Device.OnPlatform(3, 4, 0);
            RowSpacing = 0;

            // Row heights of 1, 1, 1 and 2 stars give five shares, and bar i spans rows 3-i to 3,
            // so the bars cover 2, 3, 4 and 5 shares of the height.
            RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(2, GridUnitType.Star) });

            ColumnDefinitions.Add(new ColumnDefinition
            { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition
            { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition
            { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition
            { Width = new GridLength(1, GridUnitType.Star) });


            // The buttons are disabled so the meter takes no input, and the list keeps them in
            // left-to-right order so they can be indexed by count.
            for (var i = 0; i < SINAL_LEVEL_COUNTS; i++)
            {
                var button = new Button
                {
                    BorderColor = StyleManager.GetAppResource<Color>("WeakSignalLevelColor"),
                    BorderWidth = 1,
                    BorderRadius = 1,
                    WidthRequest = Device.OnPlatform(3, 4, 0),
                    IsEnabled = false,
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent
                };
                _degreeCollection.Add(button);
                // This covers column i and rows 3-i through 3; for i=1 that is column 1, rows 2
                // and 3.
                Children.Add(button, i, i + 1, 3 - i, 4);
            }
        }

        /// <summary>
        /// A count n fills bars 0 to n-1 and leaves the rest hollow, all with the bright border, so
        /// n=2 gives two filled bars and two hollow ones. Zero leaves every bar hollow but keeps
        /// the bright border, while null also switches the border to the weak colour.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(ColoredDegreeCounts))
            {
                var coloredColor = StyleManager.GetAppResource<Color>("SignalLevelColor");
                var deafultColor = coloredColor;
                if (!ColoredDegreeCounts.HasValue)
                {
                    deafultColor = StyleManager.GetAppResource<Color>("WeakSignalLevelColor");
                }

                // BatchBegin and BatchCommit group the colour changes so the whole meter is
                // updated together.
                BatchBegin();
                if (ColoredDegreeCounts.HasValue)
                {
                    for (byte i = 0; i < ColoredDegreeCounts; i++)
                    {
                        _degreeCollection[i].BackgroundColor = coloredColor;
                        _degreeCollection[i].BorderColor = deafultColor;
                    }

                    for (var i = ColoredDegreeCounts.Value; i < SINAL_LEVEL_COUNTS; i++)
                    {
                        _degreeCollection[i].BackgroundColor = Color.Transparent;
                        _degreeCollection[i].BorderColor = deafultColor;
                    }
                }
                else
                {
                    foreach (var item in _degreeCollection)
                    {
                        item.BackgroundColor = Color.Transparent;
                        item.BorderColor = deafultColor;
                    }
                }

                BatchCommit();
            }
        }
    }
}
