/*
 * Builds a round main button that shows an icon above a caption inside a circular bordered view.
 * Both the icon and the caption are derived from the bindable ControlState through converters. The
 * caption's font size depends on the runtime platform.
 */
using MagnuM.Enums;
using MagnuM.Helpers;
using Xamarin.Forms;

namespace MagnuM.Controls.MainButtons
{
	public class MainButtonCenterContentControl : ClickableContentView
	{
		#region Constructors
		public MainButtonCenterContentControl()
		{
			// There are two auto-height rows: the icon in row 0 and the label in row 1.
			// InputTransparent keeps the grid and its children from taking touches.
			var mainGrid = new Grid
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				RowSpacing = 0,
				ColumnSpacing = 0,
				RowDefinitions = new RowDefinitionCollection()
				{
						new RowDefinition{Height = GridLength.Auto},
						new RowDefinition{Height = GridLength.Auto},
				},
				InputTransparent = true
			};

			// This takes the ControlState value at construction, which is Empty unless a value was
			// already set.
			CommandParameter = ControlState;

			icon = new Image
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				MinimumWidthRequest = 35,
				MinimumHeightRequest = 35,
				WidthRequest = 40,
				HeightRequest = 40,
				BindingContext = this
			};
			// The icon's source follows ControlState through the converter. BindingContext is this
			// control, so the path resolves against ControlState.
			icon.SetBinding(Image.SourceProperty, nameof(ControlState), converter: new Converters.MainButtonConverters.MainButtonStateToImageSourceConverter());

			textLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = StyleManager.GetAppResource<Color>("white"),
				MinimumWidthRequest = 88,
				MinimumHeightRequest = 24,
				WidthRequest = 88,
				HeightRequest = 42,
				BindingContext = this
			};
			// iOS uses the FontSize_14 resource, and every other platform uses FontSize_12.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					textLabel.FontSize = StyleManager.GetAppResource<double>("FontSize_14");
					break;
				case Device.Android:
					textLabel.FontSize = StyleManager.GetAppResource<double>("FontSize_12");
					break;
				default:
					textLabel.FontSize = StyleManager.GetAppResource<double>("FontSize_12");
					break;
			}

			textLabel.SetBinding(Label.TextProperty, nameof(ControlState), converter: new Converters.MainButtonConverters.MainButtonStateToDescriptionConverter());

			mainGrid.Children.Add(icon, 0, 0);
			mainGrid.Children.Add(textLabel, 0, 1);

			// The circular border wraps the whole grid with a CornerRadius of 50 and the
			// greenyBlue color resource.
			var contentView = new CircleContentView
			{
				CornerRadius = 50,
				BorderColor = StyleManager.GetAppResource<Color>("greenyBlue"),
				Content = mainGrid
			};

			Content = contentView;
		}
		#endregion

		#region Parameters

		private Image icon;
		private Label textLabel;

		public ECarExecuteCommand ControlState
		{
			get => (ECarExecuteCommand)GetValue(ControlStateProperty);
			set => SetValue(ControlStateProperty, value);
		}

		/// <summary>
		/// The default is ECarExecuteCommand.Empty. TwoWay binding lets a bound source receive
		/// changes made on the control.
		/// </summary>
		public static readonly BindableProperty ControlStateProperty =
			BindableProperty.Create(nameof(ControlState), typeof(ECarExecuteCommand), typeof(ControlButtons), ECarExecuteCommand.Empty, BindingMode.TwoWay);
		#endregion
	}
}
