/*
 * Shows an image centered above one label inside a RoundedContentView. Both children are driven by
 * the control's own CentralImage and TitleLabel properties. The constructor builds the children
 * once, and later changes to either property reach them through one-way bindings.
 */
using MagnuM.Helpers;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class MainClickableControl : RoundedContentView
    {
        #region BINDING PROPERTIES

        public static readonly BindableProperty CentralImageProperty = BindableProperty.Create(
            nameof(CentralImage),
            typeof(ImageSource),
            typeof(MainClickableControl),
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TitleLabelProperty = BindableProperty.Create(
            nameof(TitleLabel),
            typeof(string),
            typeof(MainClickableControl),
            defaultBindingMode: BindingMode.OneWay);

        public ImageSource CentralImage
        {
            get => (ImageSource) GetValue(CentralImageProperty);

            set => SetValue(CentralImageProperty, value);
        }

        public string TitleLabel
        {
            get => (string) GetValue(TitleLabelProperty);

            set => SetValue(TitleLabelProperty, value);
        }

        #endregion

        #region CONSTRUCTOR

        public MainClickableControl()
        {
            // BindingContext = this binds the child to this control's properties, leaving the
            // control's own BindingContext free for bindings set on the control.
            var icon = new Image {BindingContext = this, HorizontalOptions = LayoutOptions.Center};

            icon.SetBinding(Image.SourceProperty, nameof(CentralImage));

            // The 7-unit top margin separates the text from the image above it.
            var labelText = new Label
            {
                BindingContext = this,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = StyleManager.GetAppResource<Color>("white"),
                FontSize = StyleManager.GetAppResource<double>("FontSize_15"),
                FontFamily = Styles.FontMyriadProRegular,
                Margin = new Thickness(0, 7, 0, 0)
            };

            labelText.SetBinding(Label.TextProperty, nameof(TitleLabel));

            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    icon,
                    labelText
                }
            };

            Content = stackLayout;
        }

        #endregion
    }
}
