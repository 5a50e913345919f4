/*
 * Shows PIN progress as four star slots in equal grid columns. Each column stacks a faint grey
 * placeholder star under a second star. The second star's color binds to PinCodeColor, and its
 * visibility comes from PinCode through a converter that receives the slot index. Both stars share
 * one cell, so the bound star covers the placeholder whenever it is visible.
 */
using MagnuM.Converters;
using MagnuM.Helpers;
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class PinCodeEntry : RoundedContentView
	{
		public static readonly BindableProperty PinCodeProperty =
			BindableProperty.Create (propertyName: nameof (PinCode),
			 returnType: typeof (string),
			 declaringType: typeof (PinCodeEntry));

		public string PinCode
		{
			get { return (string)GetValue (PinCodeProperty); }
			set { SetValue (PinCodeProperty, value); }
		}

		public static readonly BindableProperty PinCodeColorProperty =
			BindableProperty.Create (propertyName: nameof (PinCodeColor),
			  returnType: typeof (Color),
			  declaringType: typeof (PinCodeEntry));

		public Color PinCodeColor
		{
			get { return (Color)GetValue (PinCodeColorProperty); }
			set { SetValue (PinCodeColorProperty, value); }
		}

		public PinCodeEntry ()
		{
			var grid = new Grid {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness (15, Device.OnPlatform (12, 3, 0), 15, 0),
				ColumnDefinitions = {
					new ColumnDefinition {Width=GridLength.Star},
					new ColumnDefinition {Width=GridLength.Star},
					new ColumnDefinition {Width=GridLength.Star},
					new ColumnDefinition {Width=GridLength.Star},
				}
			};

			// The placeholders go in first so that the bound stars added next into the same cells
			// draw above them.
			grid.Children.Add (GetDefaultLabel (), 0, 0);
			grid.Children.Add (GetDefaultLabel (), 1, 0);
			grid.Children.Add (GetDefaultLabel (), 2, 0);
			grid.Children.Add (GetDefaultLabel (), 3, 0);

			// The index passed here, 0 to 3, is the slot number the converter gets as its
			// parameter.
			grid.Children.Add (GetLabel (0), 0, 0);
			grid.Children.Add (GetLabel (1), 1, 0);
			grid.Children.Add (GetLabel (2), 2, 0);
			grid.Children.Add (GetLabel (3), 3, 0);

			Content = grid;
		}

		/// <summary>
		/// The placeholder is always visible. Its color is the app resource "coolGrey" with its
		/// alpha multiplied by 0.2.
		/// </summary>
		private Label GetDefaultLabel ()
		{
			return new Label {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "*",
				TextColor = StyleManager.GetAppResource<Color> ("coolGrey").MultiplyAlpha (0.2),
				FontSize = 37,
				IsVisible = true,
			};
		}

		/// <summary>
		/// The bound star starts hidden, and its text and size match the placeholder so it fully
		/// covers it when shown.
		/// </summary>
		private Label GetLabel (int number)
		{
			var label = new Label {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "*",
				FontSize = 37,
				IsVisible = false
			};

			// The control is set as the binding source so the paths resolve against its own
			// PinCode and PinCodeColor. Neither property has a default value, so PinCode is null
			// until it is set.
			label.BindingContext = this;
			label.SetBinding (Label.TextColorProperty, "PinCodeColor");
			label.SetBinding (Label.IsVisibleProperty, new Binding (
				path: "PinCode",
				converter: new IsCorrectPinCodeToStarVisibleConverter (),
				converterParameter: number));

			return label;
		}
	}
}
