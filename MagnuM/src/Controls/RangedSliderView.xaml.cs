/*
 * A reusable content view with seven bindable properties: a slider position, four text values and
 * two numeric range bounds, which a page can set or bind from XAML or code. Each is registered as
 * a static BindableProperty and wrapped by a plain property that reads and writes through GetValue
 * and SetValue. This way bindings, styles and PropertyChanged notification all share one value
 * store. The constructor loads the view's XAML layout, which the class attribute has compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RangedSliderView : ContentView
    {
        /// <summary>
        /// Defaults to 0.0. OneWay means a bound source value flows into the view, but changes made
        /// on the view go back to the source only if that binding asks for TwoWay.
        /// </summary>
        public static readonly BindableProperty SliderPositionProperty =
            BindableProperty.Create(
                nameof(SliderPosition),
                typeof(double),
                typeof(RangedSliderView),
                default(double),
                BindingMode.OneWay);
        /// <summary>
        /// The string properties default to null, so anything showing them stays empty until a
        /// value is set or bound.
        /// </summary>
        public static readonly BindableProperty VisualValueProperty =
            BindableProperty.Create(
                nameof(VisualValue),
                typeof(string),
                typeof(RangedSliderView),
                defaultValue: default(string),
                BindingMode.OneWay);

        public static readonly BindableProperty MinimalValueProperty =
            BindableProperty.Create(
                nameof(MinimalValue),
                typeof(string),
                typeof(RangedSliderView),
                defaultValue: default(string),
                BindingMode.OneWay);

        public static readonly BindableProperty MaximalValueProperty =
            BindableProperty.Create(
                nameof(MaximalValue),
                typeof(string),
                typeof(RangedSliderView),
                defaultValue: default(string),
                BindingMode.OneWay);

        public static readonly BindableProperty UnitProperty =
            BindableProperty.Create(
                nameof(Unit),
                typeof(string),
                typeof(RangedSliderView),
                defaultValue: default(string),
                BindingMode.OneWay);

        /// <summary>
        /// The explicit (double) cast matters because Create checks that the default matches the
        /// declared type. A plain int 0 would make the static initializer throw.
        /// </summary>
        public static readonly BindableProperty FirstRangeProperty =
            BindableProperty.Create(
                nameof(FirstRange),
                typeof(double),
                typeof(RangedSliderView),
                defaultValue: (double)0,
                BindingMode.OneWay);

        /// <summary>
        /// Defaults to 100, so if both bounds are left alone they span 0 to 100.
        /// </summary>
        public static readonly BindableProperty SecondRangeProperty =
            BindableProperty.Create(
                nameof(SecondRange),
                typeof(double),
                typeof(RangedSliderView),
                defaultValue: (double)100,
                BindingMode.OneWay);
        /// <summary>
        /// The getter casts whatever the bindable store holds: the 0.0 default until a value is set
        /// here or arrives through a binding.
        /// </summary>
        public double SliderPosition
        {
            get => (double)GetValue(SliderPositionProperty);
            set => SetValue(SliderPositionProperty, value);
        }
        public string VisualValue
        {
            get => (string)GetValue(VisualValueProperty);
            set => SetValue(VisualValueProperty, value);
        }
        public string MinimalValue
        {
            get => (string)GetValue(MinimalValueProperty);
            set => SetValue(MinimalValueProperty, value);
        }
        public string MaximalValue
        {
            get => (string)GetValue(MaximalValueProperty);
            set => SetValue(MaximalValueProperty, value);
        }
        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }
        public double FirstRange
        {
            get => (double)GetValue(FirstRangeProperty);
            set => SetValue(FirstRangeProperty, value);
        }
        public double SecondRange
        {
            get => (double)GetValue(SecondRangeProperty);
            set => SetValue(SecondRangeProperty, value);
        }
        /// <summary>
        /// InitializeComponent builds the XAML-declared children, so code that touches them has to
        /// run after this call. The bindable defaults above are already in effect before it runs.
        /// </summary>
        public RangedSliderView()
        {
            InitializeComponent();
        }
    }
}
