/*
 * Builds a vehicle status header inside one outer grid: a top panel with last-update time, model
 * name, balance and sensor readings, a bottom panel of state icons, and a tap target in the third
 * row that runs OpenStateBarCommand. The two feature lists decide which sensor columns and which
 * state icons are created, and in what order. Setting a new value for either list rebuilds the
 * whole layout through CreateHeaderStateBar. The other bindable properties are read only through
 * bindings whose source is the control itself, so changing them updates the existing views without
 * a rebuild. The two SignalLevel fields are recreated on each top-panel build and get their width
 * from a one-shot SizeChanged handler on the "GPS" title label.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using MagnuM.Converters;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.ProjConstants;

namespace MagnuM.Controls
{
	/// <summary>
	/// Every inner view that shows data gets this control as its BindingContext, so the bindable
	/// properties below serve both as the public API and as the binding source for the children.
	/// </summary>
	public class MainViewHeaderControl : ContentView
	{
		#region BindableProperty

		/// <summary>
		/// Only assigning a different list fires the change callback and rebuilds the header.
		/// Adding or removing items in the same list instance calls no SetValue, so the layout
		/// stays as it was.
		/// </summary>
		public static readonly BindableProperty ItemsSourceForBottomIndicatorsStatusBarProperty =
			BindableProperty.Create("ItemsSourceForBottomIndicatorsStatusBar", typeof(IList<EModelFeature>), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null,
									ItemsSourceForBottomIndicatorsStatusBarChanged);

		/// <summary>
		/// The list order gives the sensor column order in the top panel: item i goes to column i.
		/// </summary>
		public static readonly BindableProperty ItemsSourceForTopIndicatorsStatusBarProperty =
			BindableProperty.Create("ItemsSourceForTopIndicatorsStatusBar", typeof(IList<EModelFeature>), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null,
									ItemsSourceForTopIndicatorsStatusBarChanged);

		/// <summary>
		/// Run by tapping the image in the third row, with a null parameter, and only when
		/// CanExecute(null) returns true.
		/// </summary>
		public static readonly BindableProperty OpenStateBarCommandProperty =
			BindableProperty.Create("OpenStateBarCommand", typeof(ICommand), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		/// <summary>
		/// Null and numeric values both pass to NullableImageConverter, which gets an ordinary and
		/// a null-case image name, and to NullableStringFormatConverter with a unit format string.
		/// </summary>
		public static readonly BindableProperty EngineTempValueProperty =
			BindableProperty.Create("EngineTempValue", typeof(double?), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		public static readonly BindableProperty CarBatteryValueProperty =
			BindableProperty.Create("CarBatteryValue", typeof(double?), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		public static readonly BindableProperty SalonTempValueProperty =
			BindableProperty.Create("SalonTempValue", typeof(double?), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		/// <summary>
		/// Bound to SignalLevel.ColoredDegreeCountsProperty of the GSM indicator, but only when GSM
		/// is in the top feature list.
		/// </summary>
		public static readonly BindableProperty VisibleGsmSignalLevelProperty =
			BindableProperty.Create("VisibleGsmSignalLevel", typeof(byte?), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null,
									null);

		/// <summary>
		/// Bound to the GPS indicator in the same way, and only when GPS is in the top feature
		/// list.
		/// </summary>
		public static readonly BindableProperty VisibleGpsSignalLevelProperty =
			BindableProperty.Create("VisibleGpsSignalLevel", typeof(byte?), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null,
									null);

		/// <summary>
		/// The whole FuelValueModel goes to NullableImageConverter for the icon and to
		/// FuelLevelStringFormatConverter for the title text.
		/// </summary>
		public static readonly BindableProperty FuelLevelValueProperty =
			BindableProperty.Create("FuelLevelValue", typeof(FuelValueModel), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		/// <summary>
		/// Shown through BoolToKeyImageSourceConverter when EngineState is in the bottom feature
		/// list.
		/// </summary>
		public static readonly BindableProperty IgnitionStateProperty =
			BindableProperty.Create("IgnitionState", typeof(bool), typeof(MainViewHeaderControl),
									false, BindingMode.OneWay, null, null);

		/// <summary>
		/// This and the other ECarExecuteCommand states default to Empty. Each is turned into an
		/// icon by StateBarECarExecuteCommandToImageSourceConverter when its feature is in the
		/// bottom list.
		/// </summary>
		public static readonly BindableProperty PreheatingStateProperty =
			BindableProperty.Create("PreheatingState", typeof(ECarExecuteCommand), typeof(MainViewHeaderControl),
									ECarExecuteCommand.Empty, BindingMode.OneWay, null, null);

		public static readonly BindableProperty AHJStateProperty =
			BindableProperty.Create("AHJState", typeof(ECarExecuteCommand), typeof(MainViewHeaderControl),
									ECarExecuteCommand.Empty, BindingMode.OneWay, null, null);

		public static readonly BindableProperty AdditionalChannel_1_StateProperty =
			BindableProperty.Create("AdditionalChannel_1_State", typeof(ECarExecuteCommand), typeof(MainViewHeaderControl),
									ECarExecuteCommand.Empty, BindingMode.OneWay, null, null);

		public static readonly BindableProperty AdditionalChannel_2_StateProperty =
			BindableProperty.Create("AdditionalChannel_2_State", typeof(ECarExecuteCommand), typeof(MainViewHeaderControl),
									ECarExecuteCommand.Empty, BindingMode.OneWay, null, null);

		public static readonly BindableProperty AdditionalChannel_3_StateProperty =
			BindableProperty.Create("AdditionalChannel_3_State", typeof(ECarExecuteCommand), typeof(MainViewHeaderControl),
									ECarExecuteCommand.Empty, BindingMode.OneWay, null, null);

		public static readonly BindableProperty AlarmStateProperty =
			BindableProperty.Create("AlarmState", typeof(ECarExecuteCommand), typeof(MainViewHeaderControl),
									ECarExecuteCommand.Empty, BindingMode.OneWay, null, null);

		public static readonly BindableProperty ServiceModeStateProperty =
			BindableProperty.Create("ServiceModeState", typeof(ECarExecuteCommand), typeof(MainViewHeaderControl),
									ECarExecuteCommand.Empty, BindingMode.OneWay, null, null);

		/// <summary>
		/// Shown with the format "{0:0.##}", so 12 shows as "12", 7.5 as "7.5" and 3.14159 as
		/// "3.14".
		/// </summary>
		public static readonly BindableProperty BalanceProperty =
			BindableProperty.Create("Balance", typeof(double), typeof(MainViewHeaderControl),
									0.0, BindingMode.OneWay, null, null);

		public static readonly BindableProperty ModelNameProperty =
			BindableProperty.Create("ModelName", typeof(string), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		/// <summary>
		/// Bound to IsVisible of the row that holds the last-update icon and time above the model
		/// name.
		/// </summary>
		public static readonly BindableProperty IsLastUpdateSystemDataVisibleProperty =
			BindableProperty.Create("IsLastUpdateSystemDataVisible", typeof(bool), typeof(MainViewHeaderControl),
									false, BindingMode.OneWay, null, null);

		public static readonly BindableProperty TimeLastUpdateSystemDataProperty =
			BindableProperty.Create("TimeLastUpdateSystemData", typeof(string), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		public static readonly BindableProperty AdditionalChannel_1_NameProperty =
			BindableProperty.Create("AdditionalChannel_1_Name", typeof(string), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		public static readonly BindableProperty AdditionalChannel_2_NameProperty =
			BindableProperty.Create("AdditionalChannel_2_Name", typeof(string), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		public static readonly BindableProperty AdditionalChannel_3_NameProperty =
			BindableProperty.Create("AdditionalChannel_3_Name", typeof(string), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		/// <summary>
		/// Shown as plain text right after the balance value.
		/// </summary>
		public static readonly BindableProperty CurrencyProperty =
			BindableProperty.Create("Currency", typeof(string), typeof(MainViewHeaderControl),
									null, BindingMode.OneWay, null, null);

		#endregion

		#region Properties

		public IList<EModelFeature> ItemsSourceForBottomIndicatorsStatusBar
		{
			get => (IList<EModelFeature>)GetValue(ItemsSourceForBottomIndicatorsStatusBarProperty);
			set => SetValue(ItemsSourceForBottomIndicatorsStatusBarProperty, value);
		}

		public IList<EModelFeature> ItemsSourceForTopIndicatorsStatusBar
		{
			get => (IList<EModelFeature>)GetValue(ItemsSourceForTopIndicatorsStatusBarProperty);
			set => SetValue(ItemsSourceForTopIndicatorsStatusBarProperty, value);
		}

		public ICommand OpenStateBarCommand
		{
			get => (ICommand)GetValue(OpenStateBarCommandProperty);
			set => SetValue(OpenStateBarCommandProperty, value);
		}

		public double? EngineTempValue
		{
			get => (double?)GetValue(EngineTempValueProperty);
			set => SetValue(EngineTempValueProperty, value);
		}

		public double? CarBatteryValue
		{
			get => (double?)GetValue(CarBatteryValueProperty);
			set => SetValue(CarBatteryValueProperty, value);
		}

		public double? SalonTempValue
		{
			get => (double?)GetValue(SalonTempValueProperty);
			set => SetValue(SalonTempValueProperty, value);
		}

		public byte? VisibleGsmSignalLevel
		{
			get => (byte?)GetValue(VisibleGsmSignalLevelProperty);
			set => SetValue(VisibleGsmSignalLevelProperty, value);
		}

		public byte? VisibleGpsSignalLevel
		{
			get => (byte?)GetValue(VisibleGpsSignalLevelProperty);
			set => SetValue(VisibleGpsSignalLevelProperty, value);
		}

		public FuelValueModel FuelLevelValue
		{
			get => (FuelValueModel)GetValue(FuelLevelValueProperty);
			set => SetValue(FuelLevelValueProperty, value);
		}

		public bool IgnitionState
		{
			get => (bool)GetValue(IgnitionStateProperty);
			set => SetValue(IgnitionStateProperty, value);
		}

		public ECarExecuteCommand PreheatingState
		{
			get => (ECarExecuteCommand)GetValue(PreheatingStateProperty);
			set => SetValue(PreheatingStateProperty, value);
		}

		public ECarExecuteCommand AHJState
		{
			get => (ECarExecuteCommand)GetValue(AHJStateProperty);
			set => SetValue(AHJStateProperty, value);
		}

		public ECarExecuteCommand AdditionalChannel_1_State
		{
			get => (ECarExecuteCommand)GetValue(AdditionalChannel_1_StateProperty);
			set => SetValue(AdditionalChannel_1_StateProperty, value);
		}

		public ECarExecuteCommand AdditionalChannel_2_State
		{
			get => (ECarExecuteCommand)GetValue(AdditionalChannel_2_StateProperty);
			set => SetValue(AdditionalChannel_2_StateProperty, value);
		}

		public ECarExecuteCommand AdditionalChannel_3_State
		{
			get => (ECarExecuteCommand)GetValue(AdditionalChannel_3_StateProperty);
			set => SetValue(AdditionalChannel_3_StateProperty, value);
		}

		public ECarExecuteCommand AlarmState
		{
			get => (ECarExecuteCommand)GetValue(AlarmStateProperty);
			set => SetValue(AlarmStateProperty, value);
		}

		public ECarExecuteCommand ServiceModeState
		{
			get => (ECarExecuteCommand)GetValue(ServiceModeStateProperty);
			set => SetValue(ServiceModeStateProperty, value);
		}

		public double Balance
		{
			get => (double)GetValue(BalanceProperty);
			set => SetValue(BalanceProperty, value);
		}

		public string ModelName
		{
			get => (string)GetValue(ModelNameProperty);
			set => SetValue(ModelNameProperty, value);
		}

		public bool IsLastUpdateSystemDataVisible
		{
			get => (bool)GetValue(IsLastUpdateSystemDataVisibleProperty);
			set => SetValue(IsLastUpdateSystemDataVisibleProperty, value);
		}

		public string TimeLastUpdateSystemData
		{
			get => (string)GetValue(TimeLastUpdateSystemDataProperty);
			set => SetValue(TimeLastUpdateSystemDataProperty, value);
		}

		public string AdditionalChannel_1_Name
		{
			get => (string)GetValue(AdditionalChannel_1_NameProperty);
			set => SetValue(AdditionalChannel_1_NameProperty, value);
		}

		public string AdditionalChannel_2_Name
		{
			get => (string)GetValue(AdditionalChannel_2_NameProperty);
			set => SetValue(AdditionalChannel_2_NameProperty, value);
		}

		public string AdditionalChannel_3_Name
		{
			get => (string)GetValue(AdditionalChannel_3_NameProperty);
			set => SetValue(AdditionalChannel_3_NameProperty, value);
		}

		public string Currency
		{
			get => (string)GetValue(CurrencyProperty);
			set => SetValue(CurrencyProperty, value);
		}
		#endregion

		#region Fields

		/// <summary>
		/// The only Content of the control. Its children and row definitions are cleared and filled
		/// again on every rebuild.
		/// </summary>
		private Grid _stateBar;
		/// <summary>
		/// Replaced by new instances each time the top panel is built.
		/// StatusBarTitleSensorsSizeChanged sizes whichever instances these fields hold at that
		/// moment.
		/// </summary>
		private SignalLevel _gpsSignalLevel;
		private SignalLevel _gsmSignalLevel;

		#endregion

		/// <summary>
		/// The grid starts with no rows, so nothing shows until one of the feature lists is set and
		/// CreateHeaderStateBar runs.
		/// </summary>
		public MainViewHeaderControl()
		{
			_stateBar = new Grid {
				BackgroundColor = Color.Transparent,
				RowSpacing = 0,
				ColumnSpacing = 0
			};

			Content = _stateBar;
		}

		#region Events

		/// <summary>
		/// Ignores both values and rebuilds everything from the current properties. Setting both
		/// lists one after the other therefore builds the header twice.
		/// </summary>
		private static void ItemsSourceForBottomIndicatorsStatusBarChanged(BindableObject bindable, object oldValue, object newValue)
		{
			MainViewHeaderControl control = (MainViewHeaderControl)bindable;
			control.CreateHeaderStateBar();
		}

		private static void ItemsSourceForTopIndicatorsStatusBarChanged(BindableObject bindable, object oldValue, object newValue)
		{
			MainViewHeaderControl control = (MainViewHeaderControl)bindable;
			control.CreateHeaderStateBar();
		}

		/// <summary>
		/// Attached to every top sensor title. It runs once per label because it detaches itself at
		/// the end. The "GPS" label's measured width is copied to both signal indicators, so the
		/// GSM bars get the GPS text width too. Any other title, including "GSM", gets its width
		/// fixed at 48. If GPS is not in the list, no label copies a width to the indicators.
		/// </summary>
		private void StatusBarTitleSensorsSizeChanged(object sender, EventArgs e)
		{
			Label label = sender as Label;

			if (label?.Text == "GPS") {
				_gpsSignalLevel.WidthRequest = label.Width;
				_gsmSignalLevel.WidthRequest = label.Width;
				_gpsSignalLevel.MinimumWidthRequest = label.Width;
				_gsmSignalLevel.MinimumWidthRequest = label.Width;
			}
			else {
				label.WidthRequest = 48;
				label.MinimumWidthRequest = 48;
			}

			// Detaching keeps the width requests set above, which can change the label's size
			// again, from re-entering this handler.
			label.SizeChanged -= StatusBarTitleSensorsSizeChanged;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Lays out three fixed-height rows from AppConstants: the top panel goes in row 0, the
		/// bottom panel in row 1, and the separator line and tap image in row 2. Old children are
		/// removed first, so repeated calls don't stack panels.
		/// </summary>
		private void CreateHeaderStateBar()
		{
			_stateBar.Children.Clear();
			_stateBar.RowDefinitions.Clear();

			_stateBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(AppConstants.TOP_ROW_HEIGHT) });
			_stateBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(AppConstants.CENTER_ROW_HEIGHT) });
			_stateBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(AppConstants.BOTTOM_ROW_HEIGHT) });

			// A null list leaves its row empty, but the row keeps its fixed height.
			if (ItemsSourceForTopIndicatorsStatusBar != null) {
				Grid topStateBar = CreateTopIndicatorsStatusBar();
				_stateBar.Children.Add(topStateBar, 0, 0);
			}

			if (ItemsSourceForBottomIndicatorsStatusBar != null) {
				Grid bottomStateBar = CreateBottomIndicatorsStatusBar();
				_stateBar.Children.Add(bottomStateBar, 0, 1);
			}

			Image moreOptions = new Image {
				Source = "more_options_pedal",
				InputTransparent = false
			};

			// A new recognizer on a new image each rebuild, so Tapped handlers don't pile up on
			// one view.
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += OnTapped;
			moreOptions.GestureRecognizers.Add(tapGestureRecognizer);

			BoxView shadowLineView = new BoxView {
				BackgroundColor = Color.FromHex("182027"),
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				InputTransparent = true
			};

			// The line and the image share row 2. The image is added after the line so it draws on
			// top. The line is InputTransparent, so taps reach the image.
			_stateBar.Children.Add(shadowLineView, 0, 2);

			_stateBar.Children.Add(moreOptions, 0, 2);
		}

		/// <summary>
		/// Does nothing when no command is bound or when CanExecute(null) is false.
		/// </summary>
		private void OnTapped(object sender, EventArgs e)
		{
			if (OpenStateBarCommand != null && OpenStateBarCommand.CanExecute(null)) {
				OpenStateBarCommand.Execute(null);
			}
		}

		/// <summary>
		/// Two star rows split the height 66:56, so for 122 units of space row 0 gets 66 and row 1
		/// gets 56. Row 0 holds the horizontal strip of time, model name and balance. Row 1 holds a
		/// grid with one column per top feature.
		/// </summary>
		private Grid CreateTopIndicatorsStatusBar()
		{
			var stateBar = new Grid {
				BackgroundColor = StyleManager.GetAppResource<Color>("dark"),
				Padding = new Thickness(16, 0, 16, 18),
				RowSpacing = 2
			};

			stateBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(66, GridUnitType.Star) });
			stateBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56, GridUnitType.Star) });

			StackLayout topIndicatorsStatusBar = new StackLayout { Spacing = 5, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center };

			Image lastUpdateSystemImage = new Image {
				Source = "top_menu_last_update",
				VerticalOptions = LayoutOptions.Center
			};

			Label timeLastUpdateSystemData = new Label {
				BindingContext = this,
				TextColor = StyleManager.GetAppResource<Color>("ColorSensorValueMainView"),
				FontSize = StyleManager.GetAppResource<double>("FontSize_13"),
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.Center
			};
			// The binding path is the control's own property name. Because BindingContext is this
			// control, the label follows later changes of TimeLastUpdateSystemData without a
			// rebuild.
			timeLastUpdateSystemData.SetBinding(Label.TextProperty, nameof(TimeLastUpdateSystemData));

			Label modelName = new Label {
				BindingContext = this,
				TextColor = StyleManager.GetAppResource<Color>("ColorSensorValueMainView"),
				FontSize = StyleManager.GetAppResource<double>("FontSize_13"),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.Transparent
			};
			modelName.SetBinding(Label.TextProperty, nameof(ModelName));

			StackLayout topLeftStackLayout = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Spacing = 7,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center
			};

			// The icon and time sit in their own stack so that one IsVisible binding hides both
			// together.
			StackLayout timeLastUpdateSystemStackLayout = new StackLayout { BindingContext = this, Spacing = 5, Orientation = StackOrientation.Horizontal };
			timeLastUpdateSystemStackLayout.Children.Add(lastUpdateSystemImage);
			timeLastUpdateSystemStackLayout.Children.Add(timeLastUpdateSystemData);
			timeLastUpdateSystemStackLayout.SetBinding(IsVisibleProperty, nameof(IsLastUpdateSystemDataVisible));
			topLeftStackLayout.Children.Add(timeLastUpdateSystemStackLayout);

			topLeftStackLayout.Children.Add(modelName);

			topIndicatorsStatusBar.Children.Add(topLeftStackLayout);

			Image currencyImage = new Image {
				Source = "money",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End
			};

			Label balanceValue = new Label {
				BindingContext = this,
				TextColor = StyleManager.GetAppResource<Color>("ColorSensorValueMainView"),
				FontSize = StyleManager.GetAppResource<double>("FontSize_13"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End
			};
			// Balance is a double, so the string format turns it into label text, for example 7.5
			// gives "7.5".
			balanceValue.SetBinding(Label.TextProperty, nameof(Balance), stringFormat: "{0:0.##}");

			Label currencyValue = new Label {
				BindingContext = this,
				TextColor = StyleManager.GetAppResource<Color>("ColorSensorValueMainView"),
				FontSize = StyleManager.GetAppResource<double>("FontSize_13"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End
			};
			currencyValue.SetBinding(Label.TextProperty, nameof(Currency));

			topIndicatorsStatusBar.Children.Add(currencyImage);
			topIndicatorsStatusBar.Children.Add(balanceValue);
			topIndicatorsStatusBar.Children.Add(currencyValue);

			// Spans columns 0 to 5 in row 0, the same column span the sensor grid uses in row 1
			// below.
			stateBar.Children.Add(topIndicatorsStatusBar, 0, 6, 0, 1);

			Grid sensorsStatusBar = new Grid();
			// New indicators for this build. They are added to the layout only if GSM or GPS
			// appears in the list.
			_gpsSignalLevel = new SignalLevel { BindingContext = this };
			_gsmSignalLevel = new SignalLevel { BindingContext = this };

			// Index i is both the list position and the column, so [GPS, GSM, FuelLevel] puts GPS
			// in column 0, GSM in column 1 and fuel in column 2. A feature the switch does not
			// handle still takes a column, with an empty title and an image that has no source.
			for (var i = 0; i < ItemsSourceForTopIndicatorsStatusBar.Count; i++) {
				Image stateBarImageTop = new Image {
					BindingContext = this,
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.Center
				};

				Label sensorTitle = new Label {
					BindingContext = this,
					TextColor = StyleManager.GetAppResource<Color>("ColorSensorValueMainView"),
					FontSize = StyleManager.GetAppResource<double>("FontSize_16"),
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.StartAndExpand,
					HorizontalTextAlignment = TextAlignment.Center
				};
				// Every title subscribes. The handler then tells the "GPS" title apart from the
				// others by its text.
				sensorTitle.SizeChanged += StatusBarTitleSensorsSizeChanged;

				StackLayout sensorsStatusBarItem = new StackLayout();

				// GSM and GPS set fixed title text and bind their indicator. The other sensors
				// bind both the icon and the title text to a value property through converters.
				switch (ItemsSourceForTopIndicatorsStatusBar[i]) {
					case EModelFeature.GSM:
						sensorTitle.Text = "GSM";
						_gsmSignalLevel.SetBinding(SignalLevel.ColoredDegreeCountsProperty, nameof(VisibleGsmSignalLevel));
						break;
					case EModelFeature.GPS:
						sensorTitle.Text = "GPS";
						_gpsSignalLevel.SetBinding(SignalLevel.ColoredDegreeCountsProperty, nameof(VisibleGpsSignalLevel));
						break;
					case EModelFeature.EngineTemperature:
						stateBarImageTop.SetBinding(Image.SourceProperty, nameof(EngineTempValue), converter:
														 new NullableImageConverter {
															 OrdinalImage = "top_menu_engine_temp",
															 NullableImage = "ic_engine_temp_inactive"
														 });

						// NullableStringFormatConverter gets the Celsius format string from
						// resources as its parameter. Battery voltage below uses the volts format
						// instead.
						sensorTitle.SetBinding(
							Label.TextProperty, new Binding(nameof(EngineTempValue), converter: new NullableStringFormatConverter(), converterParameter: MagnuM.Resources.Strings.General.CelsiusStringFormat));
						break;
					case EModelFeature.CarBattery:
						stateBarImageTop.SetBinding(Image.SourceProperty, nameof(CarBatteryValue), converter:
														 new NullableImageConverter {
															 OrdinalImage = "top_menu_car_battery",
															 NullableImage = "ic_car_battery_inactive"
														 });

						sensorTitle.SetBinding(
							Label.TextProperty, new Binding(nameof(CarBatteryValue), converter: new NullableStringFormatConverter(), converterParameter: MagnuM.Resources.Strings.General.VoltsStringFormat));
						break;
					case EModelFeature.PassengerCompartmentTemperature:
						stateBarImageTop.SetBinding(Image.SourceProperty, nameof(SalonTempValue), converter:
														 new NullableImageConverter {
															 OrdinalImage = "top_menu_passenger_compartment_temp",
															 NullableImage = "ic_passenger_compartment_temp_inactive"
														 });

						sensorTitle.SetBinding(
							Label.TextProperty, new Binding(nameof(SalonTempValue), converter: new NullableStringFormatConverter(), converterParameter: MagnuM.Resources.Strings.General.CelsiusStringFormat));
						break;
					case EModelFeature.FuelLevel:
						stateBarImageTop.SetBinding(Image.SourceProperty, nameof(FuelLevelValue), converter:
														 new NullableImageConverter {
															 OrdinalImage = "top_menu_fuel_level",
															 NullableImage = "ic_fuel_level_inactive"
														 });

						// Fuel needs no format parameter. FuelLevelStringFormatConverter builds
						// the text from the whole FuelValueModel.
						sensorTitle.SetBinding(
							Label.TextProperty, new Binding(nameof(FuelLevelValue), converter: new FuelLevelStringFormatConverter()));
						break;
				}

				sensorsStatusBarItem.Children.Add(sensorTitle);
				// GSM and GPS columns show a signal indicator under the title, and every other
				// feature shows the image under its title.
				if (ItemsSourceForTopIndicatorsStatusBar[i] == EModelFeature.GSM) {
					sensorsStatusBarItem.Children.Add(_gsmSignalLevel);
				}
				else if (ItemsSourceForTopIndicatorsStatusBar[i] == EModelFeature.GPS) {
					sensorsStatusBarItem.Children.Add(_gpsSignalLevel);
				}
				else {
					sensorsStatusBarItem.Children.Add(stateBarImageTop);
				}

				// Puts the item in column i of row 0. No column definitions are added, so the grid
				// creates the columns as items are placed.
				sensorsStatusBar.Children.Add(sensorsStatusBarItem, i, 0);
			}

			// Placed in row 1 with the same column span as the strip above.
			stateBar.Children.Add(sensorsStatusBar, 0, 6, 1, 2);

			return stateBar;
		}

		/// <summary>
		/// An Auto row holds the 1-unit separator and a star row takes the rest for the icons. The
		/// icons sit in a horizontal stack in list order, with 16 padding at each side and 15
		/// spacing between them.
		/// </summary>
		private Grid CreateBottomIndicatorsStatusBar()
		{
			var stateBar = new Grid {
				BackgroundColor = StyleManager.GetAppResource<Color>("dark"),
				RowSpacing = 0,
				ColumnSpacing = 0
			};

			stateBar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			stateBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			BoxView shadowLineView = new BoxView {
				BackgroundColor = StyleManager.GetAppResource<Color>("ColorSeparatorStateBar"),
				HeightRequest = 1
			};
			stateBar.Children.Add(shadowLineView, 0, 0);

			StackLayout bottomStatesStatusBar = new StackLayout {
				Padding = new Thickness(16, 0),
				Spacing = 15,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};

			for (var i = 0; i < ItemsSourceForBottomIndicatorsStatusBar.Count; i++) {
				Image stateBarImageBottom = new Image {
					BackgroundColor = Color.Transparent,
					BindingContext = this,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};

				// A feature not handled here still adds an icon to the stack, but with no source
				// binding.
				switch (ItemsSourceForBottomIndicatorsStatusBar[i]) {
					case EModelFeature.EngineState:
						stateBarImageBottom.SetBinding(Image.SourceProperty, new Binding(nameof(IgnitionState),
															 BindingMode.OneWay, new BoolToKeyImageSourceConverter()));
						break;
					case EModelFeature.PreheatingState:
						stateBarImageBottom.SetBinding(Image.SourceProperty, new Binding(nameof(PreheatingState),
															 BindingMode.OneWay, new StateBarECarExecuteCommandToImageSourceConverter()));
						break;
					case EModelFeature.AdditionalChannel_1_State:
						stateBarImageBottom.SetBinding(Image.SourceProperty, new Binding(nameof(AdditionalChannel_1_State),
															 BindingMode.OneWay, new StateBarECarExecuteCommandToImageSourceConverter()));
						break;
					case EModelFeature.AdditionalChannel_2_State:
						stateBarImageBottom.SetBinding(Image.SourceProperty, new Binding(nameof(AdditionalChannel_2_State),
															 BindingMode.OneWay, new StateBarECarExecuteCommandToImageSourceConverter()));
						break;
					case EModelFeature.AdditionalChannel_3_State:
						stateBarImageBottom.SetBinding(Image.SourceProperty, new Binding(nameof(AdditionalChannel_3_State),
															 BindingMode.OneWay, new StateBarECarExecuteCommandToImageSourceConverter()));
						break;
					case EModelFeature.AHJState:
						stateBarImageBottom.SetBinding(Image.SourceProperty, new Binding(nameof(AHJState),
															 BindingMode.OneWay, new StateBarECarExecuteCommandToImageSourceConverter()));
						break;
					case EModelFeature.AlarmState:
						stateBarImageBottom.SetBinding(Image.SourceProperty, new Binding(nameof(AlarmState),
															 BindingMode.OneWay, new StateBarECarExecuteCommandToImageSourceConverter()));
						break;
					case EModelFeature.ServiceModeState:
						stateBarImageBottom.SetBinding(Image.SourceProperty, new Binding(nameof(ServiceModeState),
															 BindingMode.OneWay, new StateBarECarExecuteCommandToImageSourceConverter()));
						break;
				}

				// Once the image has a real size, more than 1 in both dimensions (the first layout
				// pass reports -1 or 0), that size is pinned as both the requested and minimum
				// size. A later source change to a differently sized picture then keeps the same
				// footprint. The handler stays attached and rewrites the same values on later size
				// changes.
				stateBarImageBottom.SizeChanged += (sender, args) => {
					var imageElement = (Image)sender;
					if (imageElement.Width > 1 && imageElement.Height > 1) {
						imageElement.MinimumWidthRequest = imageElement.Width;
						imageElement.MinimumHeightRequest = imageElement.Height;
						imageElement.WidthRequest = imageElement.Width;
						imageElement.HeightRequest = imageElement.Height;
					}
				};

				bottomStatesStatusBar.Children.Add(stateBarImageBottom);
			}

			// The icon stack goes in the star row under the separator.
			stateBar.Children.Add(bottomStatesStatusBar, 0, 1);

			return stateBar;
		}
		#endregion
	}
}
