/*
 * Builds a fixed-height top bar with a tappable left area, a title centred across the whole bar
 * and a tappable right area, all driven by bindable properties. Every child view uses this control
 * as its BindingContext, so setting or binding a property here updates the matching child through
 * that binding, with no property-changed callbacks. The left area shows an image, then text, and
 * runs LeftCommand. The right area mirrors it with text, then image, and runs RightCommand. Only
 * the left area has a visibility switch.
 */
using MagnuM.Helpers;
using System.Windows.Input;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class NavigationBarControl : Grid
    {
        /// <summary>
        /// All properties are registered TwoWay. IsLeftContentVisible starts true, so the left area
        /// is shown unless a caller hides it.
        /// </summary>
        public static readonly BindableProperty IsLeftContentVisibleProperty = BindableProperty.Create(nameof(IsLeftContentVisible), typeof(bool), typeof(NavigationBarControl), true, BindingMode.TwoWay);
        public static readonly BindableProperty LeftImageProperty = BindableProperty.Create(nameof(LeftImage), typeof(ImageSource), typeof(NavigationBarControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty LeftLabelProperty = BindableProperty.Create(nameof(LeftLabel), typeof(string), typeof(NavigationBarControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty LeftLabelColorProperty = BindableProperty.Create(nameof(LeftLabelColor), typeof(Color), typeof(NavigationBarControl), default(Color), BindingMode.TwoWay);
        public static readonly BindableProperty LeftCommandProperty = BindableProperty.Create(nameof(LeftCommand), typeof(ICommand), typeof(NavigationBarControl), null, BindingMode.TwoWay);

        public static readonly BindableProperty TitleLabelProperty = BindableProperty.Create(nameof(TitleLabel), typeof(string), typeof(NavigationBarControl), null, BindingMode.TwoWay);

        public static readonly BindableProperty RightImageProperty = BindableProperty.Create(nameof(RightImage), typeof(ImageSource), typeof(NavigationBarControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty RightLabelProperty = BindableProperty.Create(nameof(RightLabel), typeof(string), typeof(NavigationBarControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty RightLabelColorProperty = BindableProperty.Create(nameof(RightLabelColor), typeof(Color), typeof(NavigationBarControl), default(Color), BindingMode.TwoWay);
        public static readonly BindableProperty RightCommandProperty = BindableProperty.Create(nameof(RightCommand), typeof(ICommand), typeof(NavigationBarControl), null, BindingMode.TwoWay);

        public NavigationBarControl()
        {
            BackgroundColor = StyleManager.GetAppResource<Color>("dark");
            ColumnSpacing = 0;
            // Device.OnPlatform takes iOS, Android and Windows Phone values in that order: 44 on
            // iOS and Windows Phone, 56 on Android. Setting MinimumHeightRequest to the same value
            // keeps layout from shrinking the bar below that height.
            HeightRequest = MinimumHeightRequest = Device.OnPlatform(44, 56, 44);

            // Auto side columns size to their content, and the star column takes whatever width
            // remains.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); //menu & back & close
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); //title
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); //status & close(for alert)

            var leftImage = new Image { BindingContext = this, VerticalOptions = LayoutOptions.Center };
            leftImage.SetBinding(Image.SourceProperty, nameof(LeftImage));

            var leftText = new Label { BindingContext = this, VerticalOptions = LayoutOptions.Center, FontSize = StyleManager.GetAppResource<double>("FontSize_14"), HorizontalOptions = LayoutOptions.StartAndExpand, FontFamily = Styles.FontMyriadProRegular };
            // This local value replaces the default(Color) given at registration, so it is
            // leftText's starting colour through the binding below. Any later set or binding on
            // LeftLabelColor replaces it.
            LeftLabelColor = Color.FromRgb(61, 122, 132);
            leftText.SetBinding(Label.TextProperty, nameof(LeftLabel));
            leftText.SetBinding(Label.TextColorProperty, nameof(LeftLabelColor));
            var leftLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            leftLayout.Children.Add(leftImage);
            leftLayout.Children.Add(leftText);

            // Its Command is bound to LeftCommand and its IsVisible to IsLeftContentVisible.
            // Hiding it therefore removes the image, the text and the tap target together, and the
            // Auto column then collapses.
            var leftContentView = new ClickableContentView
            {
                BindingContext = this,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(16, 10, 5, 10)
            };
            leftContentView.SetBinding(ClickableContentView.CommandProperty, nameof(LeftCommand));
            leftContentView.SetBinding(IsVisibleProperty, nameof(IsLeftContentVisible));
            leftContentView.Content = leftLayout;

            // This label is added at column 0 with a span of 3, so it centres on the full bar
            // width rather than on the middle column. TailTruncation cuts a long title at its end.
            var titleLabel = new Label
            {
                BindingContext = this,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                FontSize = StyleManager.GetAppResource<double>("FontSize_14"),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.Bold,
                FontFamily = Styles.FontMyriadProSemibold
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(TitleLabel));

            var rightImage = new Image { BindingContext = this, VerticalOptions = LayoutOptions.Center };
            rightImage.SetBinding(Image.SourceProperty, nameof(RightImage));
            // EndAndExpand and the text-before-image order below make the right area a mirror of
            // the left one.
            var rightText = new Label { BindingContext = this, VerticalOptions = LayoutOptions.Center, FontSize = StyleManager.GetAppResource<double>("FontSize_14"), HorizontalOptions = LayoutOptions.EndAndExpand, FontFamily = Styles.FontMyriadProRegular };
            // Like LeftLabelColor, this is a local starting value looked up by the "greenyBlue"
            // key. A later set or binding replaces it.
            RightLabelColor = StyleManager.GetAppResource<Color>("greenyBlue");
            rightText.SetBinding(Label.TextProperty, nameof(RightLabel));
            rightText.SetBinding(Label.TextColorProperty, nameof(RightLabelColor));
            var rightLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            rightLayout.Children.Add(rightText);
            rightLayout.Children.Add(rightImage);

            var rightContentView = new ClickableContentView
            {
                BindingContext = this,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 10, 16, 10)
            };
            rightContentView.OnTouchesBegan += (sender, e) =>
            {
            };
            rightContentView.SetBinding(ClickableContentView.CommandProperty, nameof(RightCommand));
            rightContentView.Content = rightLayout;

            // Children are drawn in the order added, so the title is drawn over the left area and
            // the right area is drawn over the title.
            Children.Add(leftContentView, 0, 0);

            Children.Add(titleLabel, 0, 0);
            SetColumnSpan(titleLabel, 3);

            // The right area has no visibility binding, so it stays in column 2 even when
            // RightImage and RightLabel are null. Its 21 units of horizontal padding still take
            // width there.
            Children.Add(rightContentView, 2, 0);
        }
        /// <summary>
        /// These CLR wrappers only read and write the bindable values, so XAML, bindings and code
        /// all see the same stored value.
        /// </summary>
        public bool IsLeftContentVisible { get => (bool)GetValue(IsLeftContentVisibleProperty); set => SetValue(IsLeftContentVisibleProperty, value); }
        public ImageSource LeftImage { get => (ImageSource)GetValue(LeftImageProperty); set => SetValue(LeftImageProperty, value); }
        public string LeftLabel { get => (string)GetValue(LeftLabelProperty); set => SetValue(LeftLabelProperty, value); }
        public Color LeftLabelColor { get => (Color)GetValue(LeftLabelColorProperty); set => SetValue(LeftLabelColorProperty, value); }
        public ICommand LeftCommand { get => (ICommand)GetValue(LeftCommandProperty); set => SetValue(LeftCommandProperty, value); }
        public string TitleLabel { get => (string)GetValue(TitleLabelProperty); set => SetValue(TitleLabelProperty, value); }
        public ImageSource RightImage { get => (ImageSource)GetValue(RightImageProperty); set => SetValue(RightImageProperty, value); }
        public string RightLabel { get => (string)GetValue(RightLabelProperty); set => SetValue(RightLabelProperty, value); }
        public Color RightLabelColor { get => (Color)GetValue(RightLabelColorProperty); set => SetValue(RightLabelColorProperty, value); }
        public ICommand RightCommand { get => (ICommand)GetValue(RightCommandProperty); set => SetValue(RightCommandProperty, value); }
    }
}
