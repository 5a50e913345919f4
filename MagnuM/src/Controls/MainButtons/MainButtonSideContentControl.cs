/*
 * Builds a side main button that shows an icon beside a caption inside a bordered view shaped by
 * which side it sits on. Both the icon and the caption are derived from the bindable ControlState
 * through converters. The caption's font size depends on the runtime platform.
 */
using MagnuM.Enums;
using MagnuM.Helpers;
using Xamarin.Forms;

namespace MagnuM.Controls.MainButtons
{
	public class MainButtonSideContentControl : ClickableContentView
	{
		#region Constructors

		public MainButtonSideContentControl(EMainButtonSide buttonSide)
		{
			// A right button gets a left padding of -4; any other side gets a right padding of -4.
			// This pulls the content 4 units past that edge.
			Padding = buttonSide == EMainButtonSide.RightButton ? new Thickness(-4, 0, 0, 0) : new Thickness(0, 0, -4, 0);
			// This takes the ControlState value at construction, which is Empty unless a value was
			// already set.
			CommandParameter = ControlState;
			var mainStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(5, 5),
				Spacing = 0
			};

			var imageButton = new Image
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
				MinimumWidthRequest = 35,
				MinimumHeightRequest = 20,
				WidthRequest = 35,
				HeightRequest = 20,
				BindingContext = this
			};
			// The image source follows ControlState through the converter. BindingContext is this
			// control, so the binding path resolves against it.
			imageButton.SetBinding(Image.SourceProperty, nameof(ControlState), converter: new Converters.MainButtonConverters.MainButtonStateToImageSourceConverter());

			var descriptionLabel = new Label
			{
				TextColor = StyleManager.GetAppResource<Color>("white"),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				MinimumWidthRequest = 74,
				MinimumHeightRequest = 28,
				WidthRequest = 74,
				HeightRequest = 40,
				BindingContext = this
			};
			// iOS uses the FontSize_14 resource, and every other platform uses FontSize_12.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					descriptionLabel.FontSize = StyleManager.GetAppResource<double>("FontSize_14");
					break;
				case Device.Android:
					descriptionLabel.FontSize = StyleManager.GetAppResource<double>("FontSize_12");
					break;
				default:
					descriptionLabel.FontSize = StyleManager.GetAppResource<double>("FontSize_12");
					break;
			}

			descriptionLabel.SetBinding(Label.TextProperty, nameof(ControlState), converter: new Converters.MainButtonConverters.MainButtonStateToDescriptionConverter());
			mainStackLayout.Children.Add(imageButton);
			mainStackLayout.Children.Add(descriptionLabel);

			// The buttonSide passed to the constructor is forwarded to the border view along with
			// a CornerRadius of 12 and the greenyBlue border color.
			var sideContentControl = new MainButtonBorderContentView
			{
				CornerRadius = 12,
				ButtonSide = buttonSide,
				BorderColor = StyleManager.GetAppResource<Color>("greenyBlue"),
				Content = mainStackLayout
			};

			Content = sideContentControl;
		}
		#endregion

		public ECarExecuteCommand ControlState
		{
			get => (ECarExecuteCommand)GetValue(ControlStateProperty);
			set => SetValue(ControlStateProperty, value);
		}

		/// <summary>
		/// The default is ECarExecuteCommand.Empty. TwoWay binding sends changes made on the
		/// control back to a bound source.
		/// </summary>
		public static readonly BindableProperty ControlStateProperty =
			BindableProperty.Create(nameof(ControlState), typeof(ECarExecuteCommand), typeof(ControlButtons), ECarExecuteCommand.Empty, BindingMode.TwoWay);



	}
}
