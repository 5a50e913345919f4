/*
 * Builds a one-row category entry from four bindable properties: a colored circle with an icon on
 * top at the left, a white title in the middle and an indicator image at the right. The
 * constructor sets each child's BindingContext to the control itself and binds it by the
 * property's name. Setting LeftImage, TitleLabel, RightImage or CircleBackgroundColor on the
 * control, directly or through its own bindings, therefore updates the matching child. The whole
 * layout is built once and assigned as Content.
 */
using Xamarin.Forms;
namespace MagnuM.Controls
{
    public class ClickableHelpCategoryControl : ClickableContentView
    {
        #region Bindable properties
        /// <summary>
        /// Each bindable property defaults to its type's default value and binds OneWay by default;
        /// no change handlers are attached, so only the child bindings react to new values.
        /// </summary>
        public static readonly BindableProperty LeftImageProperty = BindableProperty.Create("LeftImage",
                                                                           typeof(ImageSource),
                                                                           typeof(ClickableHelpCategoryControl),
                                                                           default(ImageSource),
                                                                           BindingMode.OneWay);
        public ImageSource LeftImage
        {
            get { return (ImageSource)GetValue(LeftImageProperty); }
            set { SetValue(LeftImageProperty, value); }
        }

        public static readonly BindableProperty TitleLabelProperty = BindableProperty.Create("TitleLabel",
                                                                           typeof(string),
                                                                           typeof(ClickableHelpCategoryControl),
                                                                           default(string),
                                                                           BindingMode.OneWay);
        public string TitleLabel
        {
            get { return (string)GetValue(TitleLabelProperty); }
            set { SetValue(TitleLabelProperty, value); }
        }

        public static readonly BindableProperty RightImageProperty = BindableProperty.Create("RightImage",
                                                                                  typeof(ImageSource),
                                                                                  typeof(ClickableHelpCategoryControl),
                                                                                  default(ImageSource),
                                                                                  BindingMode.OneWay);

        public ImageSource RightImage
        {
            get { return (ImageSource)GetValue(RightImageProperty); }
            set { SetValue(RightImageProperty, value); }
        }

        public static readonly BindableProperty CircleBackgroundColorProperty = BindableProperty.Create("CircleBackgroundColor",
                                                                                  typeof(Color),
                                                                                  typeof(ClickableHelpCategoryControl),
                                                                                  default(Color),
                                                                                  BindingMode.OneWay);

        public Color CircleBackgroundColor
        {
            get { return (Color)GetValue(CircleBackgroundColorProperty); }
            set { SetValue(CircleBackgroundColorProperty, value); }
        }
        #endregion

        public ClickableHelpCategoryControl()
        {
            // The binding context is the control, not an inherited one, so the path resolves
            // against LeftImage here rather than against any page view model.
            var imageHelp = new Image() { BindingContext = this, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            imageHelp.SetBinding(Image.SourceProperty, $"{LeftImageProperty.PropertyName}");

            // The circle is sized by CircleDiameter 30 and centred in the first column; its
            // BackgroundColor is bound to CircleBackgroundColor.
            var roundedBoxView = new RoundedBoxView()
            {
                BindingContext = this,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                CircleDiameter = 30
            };
            roundedBoxView.SetBinding(VisualElement.BackgroundColorProperty, $"{CircleBackgroundColorProperty.PropertyName}");

            // Font size and text color are read from app resources by key once, at construction,
            // and assigned as plain values, so later resource changes do not restyle the label.
            var helpCategGoryLabel = new Label()
            {
                FontSize = Helpers.StyleManager.GetAppResource<double>($"FontSize_15"),
                BindingContext = this,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Helpers.StyleManager.GetAppResource<Color>("white"),
                FontFamily = Styles.FontMyriadProRegular
            };
            helpCategGoryLabel.SetBinding(Label.TextProperty, $"{TitleLabelProperty.PropertyName}");

            var imageRightIndicator = new Image() { BindingContext = this, VerticalOptions = LayoutOptions.CenterAndExpand };
            imageRightIndicator.SetBinding(Image.SourceProperty, $"{RightImageProperty.PropertyName}");

            // Star widths are proportional: at 300 units wide the columns get 60, 195 and 45. The
            // 6-unit top and bottom margin spaces stacked entries apart.
            var containerGrid = new Grid()
            {
                Margin = new Thickness(0,6,0,6),
                ColumnSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(0.20, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.65, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) }
                }
            };
            // The circle and the left image share cell 0,0; adding the circle first puts it
            // beneath the image, so the icon sits on the colored disc.
            containerGrid.Children.Add(roundedBoxView, 0, 1, 0 ,1);
            containerGrid.Children.Add(imageHelp, 0, 1, 0, 1);
            containerGrid.Children.Add(helpCategGoryLabel, 1, 2, 0, 1);
            containerGrid.Children.Add(imageRightIndicator, 2, 3, 0, 1);

            this.Content = containerGrid;
            
        }
    }
}
