/*
 * Extends the multi-line Editor with bindable border, tint, corner and placeholder settings, which
 * EditorForSendRequest sets in its initializer. The class only stores these values, adds no
 * drawing or behaviour of its own, and its constructor does nothing.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class ExtendedBorderEditor: Editor
    {
        /// <summary>
        /// False by default, so no border is requested unless a caller sets it.
        /// </summary>
        public static readonly BindableProperty HasBorderProperty = BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(ExtendedBorderEditor), false);
        public bool HasBorder
        {
            get => (bool)GetValue(HasBorderProperty);
            set => SetValue(HasBorderProperty, value);
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedBorderEditor));
        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(ExtendedBorderEditor));
        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        /// <summary>
        /// Typed as float with a default of 0f, so an int literal such as 5 converts implicitly,
        /// but a double needs a cast.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(ExtendedBorderEditor), 0f);
        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Placeholder and PlaceholderColor are only stored here; EditorForSendRequest draws its
        /// own placeholder label instead of setting them.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(ExtendedBorderEditor));
        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(ExtendedBorderEditor));
        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }

        public ExtendedBorderEditor()
        {
            ;
        }
    }
}
