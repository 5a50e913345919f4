using System;
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class RoundedContentView : ContentView
	{
		/// <summary>
		/// The field is named CornersProperty but registers under the name CornerRadius, which
		/// bindings and styles must use.
		/// </summary>
		public static readonly BindableProperty CornersProperty =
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
			get { return (int)GetValue (CornersProperty); }
			set { SetValue (CornersProperty, value); }
		}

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
