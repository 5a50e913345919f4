/*
 * Switch that adds two bindable colors, one for the on state and one general tint. Each defaults
 * to new Color(). This class only stores the colors for whatever draws the switch and reads
 * neither of them itself.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class ExtendedSwitch : Switch
	{
		public static readonly BindableProperty OnTintColorProperty =
			BindableProperty.Create (
			 propertyName: nameof (OnTintColor),
			 returnType: typeof (Color),
			 declaringType: typeof (ExtendedSwitch),
			 defaultValue: new Color ()
			);

		public Color OnTintColor
		{
			get { return (Color)GetValue (OnTintColorProperty); }
			set { SetValue (OnTintColorProperty, value); }
		}

		public static readonly BindableProperty TintColorProperty =
			BindableProperty.Create (
			 propertyName: nameof (TintColor),
			 returnType: typeof (Color),
			 declaringType: typeof (ExtendedSwitch),
			 defaultValue: new Color ()
			);

		public Color TintColor
		{
			get { return (Color)GetValue (TintColorProperty); }
			set { SetValue (TintColorProperty, value); }
		}
	}
}
