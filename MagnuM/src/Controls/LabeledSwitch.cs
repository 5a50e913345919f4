/*
 * Builds a horizontal row of a styled label and a switch, both with this control as their binding
 * context, so the label shows Label and the switch reads and writes IsToggled. A flip by the user
 * passes through IsToggled to whatever binds it outside, because the inner binding and the
 * property itself are both two-way.
 */
using MagnuM.Helpers;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    /// <summary>
    /// Row with a label on the left and a switch on the right, both bound to this control.
    /// </summary>
    public class LabeledSwitch : ContentView
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof(Label),
            typeof(string),
            typeof(LabeledSwitch));

        /// <summary>
        /// The default mode is TwoWay, so a page that binds IsToggled without naming a mode still
        /// gets the user's flips back. The default value is false.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
            nameof(IsToggled),
            typeof(bool),
            typeof(LabeledSwitch),
            false,
            BindingMode.TwoWay);

        public string Label
        {
            get => (string)GetValue(LabelProperty);

            set => SetValue(LabelProperty, value);
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);

            set => SetValue(IsToggledProperty, value);
        }

        public LabeledSwitch()
        {
            // Colors and font size are read from the app resources once, at construction, and are
            // assigned as plain values, so an existing row keeps them.
            var label = new Label
            {
                BindingContext = this,
                TextColor = StyleManager.GetAppResource<Color>("white"),
                FontSize = StyleManager.GetAppResource<double>("FontSize_15"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = Styles.FontMyriadProRegular
            };
            label.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(Label));

            var toggle = new ExtendedSwitch
            {
                BindingContext = this,
                OnTintColor = StyleManager.GetAppResource<Color>("ToggleOnColor"),
                TintColor = StyleManager.GetAppResource<Color>("ToggleOffColor"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            // TwoWay copies each user flip into IsToggled, and IsToggledProperty's own TwoWay
            // default carries it on to the outer binding.
            toggle.SetBinding(Switch.IsToggledProperty, nameof(IsToggled), BindingMode.TwoWay);

            // StartAndExpand on the label takes the spare width, which pushes the switch to the
            // right end of the row.
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { label, toggle } };
        }
    }
}
