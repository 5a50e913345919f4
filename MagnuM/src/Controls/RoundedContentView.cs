/*
 * Declares a Xamarin.Forms ContentView with two bindable properties, an integer corner radius and
 * a border color, stored through the property system so they can be bound or styled; the shown
 * code never reads either value itself.
 */
using System;
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class RoundedContentView : ContentView
	{
		/// <summary>
		/// The default 0 is a boxed int, matching returnType; the getter's (int) unboxing cast
		/// needs exactly that type.
		/// </summary>
		public static readonly BindableProperty CornerRadiusProperty =
			BindableProperty.Create (
				propertyName: nameof (CornerRadius),
				returnType: typeof (Int32),
				declaringType: typeof (RoundedContentView),
				defaultValue: 0);

		/// <summary>
		/// This CornerRadius is an int, unlike the float one on ExtendedBorderEntry.
		/// </summary>
		public Int32 CornerRadius
		{
			get { return (int)GetValue (CornerRadiusProperty); }
			set { SetValue (CornerRadiusProperty, value); }
		}

		/// <summary>
		/// No defaultValue is passed here, unlike CornerRadiusProperty.
		/// </summary>
		public static readonly BindableProperty BorderColorProperty =
			BindableProperty.Create (propertyName: nameof (BorderColor),
			 returnType: typeof (Color),
			 declaringType: typeof (RoundedContentView));

		public Color BorderColor
		{
			get { return (Color)GetValue (BorderColorProperty); }
			set { SetValue (BorderColorProperty, value); }
		}
	}
}
