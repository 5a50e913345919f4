/*
 * A XAML-backed content view that exposes an image, a marker color and a title as bindable
 * properties so markup can bind or style them. Each CLR property only reads or writes its
 * BindableProperty, and the constructor builds the visual tree from the paired XAML.
 */
using Xamarin.Forms;

namespace MagnuM.Controls.Accordion
{
    public partial class AccordionCell : ContentView
    {
        public AccordionCell()
        {
            InitializeComponent();
        }

        public ImageSource ImageSource
        {
            get => (ImageSource) GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Color MarkerColor
        {
            get => (Color) GetValue(MarkerColorProperty);
            set => SetValue(MarkerColorProperty, value);
        }

        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// No default value or change callback is given, so an unset ImageSource or Title reads as
        /// null.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(AccordionCell));

        public static readonly BindableProperty MarkerColorProperty =
            BindableProperty.Create(nameof(MarkerColor), typeof(Color), typeof(AccordionCell));

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(AccordionCell));
    }
}
