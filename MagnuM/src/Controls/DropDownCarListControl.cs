/*
 * A drop-down list of cars built as a grid: a header row with a title and a close image, one
 * 54-unit row per car, and a final row for adding a system. Setting SourceItems rebuilds all rows
 * through UpdateLayout. Tapping a car row runs SelectedCarCommand, which stores the car in
 * SelectedCar and clears IsShowControl. Each change of IsShowControl makes the control visible and
 * slides it either into place or up above its own height. HideControlCommand and AddCarCommand
 * come from whoever binds the control, and only the close image and the add row use them.
 */
using System.Collections.Generic;
using System.Windows.Input;
using MagnuM.Converters;
using MagnuM.Helpers;
using MagnuM.Objects;
using MagnuM.Resources;
using Strings = MagnuM.Resources.Strings;
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class DropDownCarListControl : Grid
	{
		/// <summary>
		/// Only a real change of value runs HandleIsShowControlChanged, so setting the same value
		/// again starts no animation.
		/// </summary>
		public static readonly BindableProperty IsShowControlProperty = BindableProperty.Create(
			propertyName: "IsShowControl",
			returnType: typeof(bool),
			declaringType: typeof(DropDownCarListControl),
			defaultValue: false,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: HandleIsShowControlChanged);

		public static readonly BindableProperty SelectedCarProperty = BindableProperty.Create(
			propertyName: "SelectedCar",
			returnType: typeof(CarInfo),
			declaringType: typeof(DropDownCarListControl),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty SourceItemsProperty = BindableProperty.Create(
			propertyName: "SourceItems",
			returnType: typeof(IList<CarInfo>),
			declaringType: typeof(DropDownCarListControl),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnItemsSourceChanged);

		public static readonly BindableProperty HideControlCommandProperty = BindableProperty.Create(
			propertyName: "HideControlCommand",
			returnType: typeof(ICommand),
			declaringType: typeof(DropDownCarListControl),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty AddCarCommandProperty = BindableProperty.Create(
			propertyName: "AddCarCommand",
			returnType: typeof(ICommand),
			declaringType: typeof(DropDownCarListControl),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Being static, this counter is one value shared by every instance. UpdateLayout resets it
		/// to 1 before numbering rows, so it only holds a meaningful value during a rebuild.
		/// </summary>
		private static int _rowCount;

		#region Fields
		private string _Title;
		/// <summary>
		/// Largest height seen so far; the starting value of -1 makes sure the first SizeChanged
		/// records a height and reruns the animation.
		/// </summary>
		private double _controlHeight = -1;
		private ICommand _selectedCarCommand;
		#endregion

		public DropDownCarListControl()
		{
			// Stays invisible until HandleIsShowControlChanged first sets Opacity to 1.
			Opacity = 0;
			BackgroundColor = StyleManager.GetAppResource<Color>("whiteTwo");
			RowSpacing = 0;
			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.83, GridUnitType.Star) });
			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.17, GridUnitType.Star) });
			// Header row: Device.OnPlatform takes the iOS, Android and Windows Phone values in
			// that order, so Android gets 64 and the others get 44.
			RowDefinitions.Add(new RowDefinition { Height = Device.OnPlatform(44, 64, 44) });
			VerticalOptions = LayoutOptions.FillAndExpand;

			this.SizeChanged += (sender, e) =>
			{
				// Only growth counts. When the grid gets taller, the hidden offset in
				// AnimationControl must use the new height, so the animation is rerun; shrinking
				// keeps the old, larger offset.
				if (_controlHeight < this.Height)
				{
					_controlHeight = this.Height;
					AnimationControl();
				}
			};
		}

		#region Properties        
		public string Title
		{
			get { return _Title; }
			set
			{
				_Title = value;
			}
		}

		public bool IsShowControl
		{
			get { return (bool)GetValue(IsShowControlProperty); }
			set
			{
				SetValue(IsShowControlProperty, value);
			}
		}

		public CarInfo SelectedCar
		{
			get { return (CarInfo)GetValue(SelectedCarProperty); }
			set
			{
				SetValue(SelectedCarProperty, value);
			}
		}

		public IList<CarInfo> SourceItems
		{
			get { return (IList<CarInfo>)GetValue(SourceItemsProperty); }
			set
			{
				SetValue(SourceItemsProperty, value);
			}
		}

		/// <summary>
		/// Created once on first access and then cached, so every row's button binds to the same
		/// command instance.
		/// </summary>
		public ICommand SelectedCarCommand => _selectedCarCommand ?? (_selectedCarCommand = new Command<CarInfo>(OnSelectedCarCommand));

		public ICommand HideControlCommand
		{
			get { return (ICommand)GetValue(HideControlCommandProperty); }
			set { SetValue(HideControlCommandProperty, value); }
		}

		public ICommand AddCarCommand
		{
			get { return (ICommand)GetValue(AddCarCommandProperty); }
			set { SetValue(AddCarCommandProperty, value); }
		}
		#endregion

		private string GetTitleByCarName(CarInfo car)
		{
			return car.CarName;
		}

		private void AddItemToList(CarInfo car, int row)
		{
			try
			{
				// Each row adds its own definition, and the header's definition sits at index 0.
				// The row index passed in therefore equals the index of the definition added here,
				// e.g. the first car gets row 1.
				RowDefinitions.Add(new RowDefinition { Height = 54.0 });
				var numberText = new ContentView()
				{
					BindingContext = this,
					Content = new Label
					{
						TextColor = StyleManager.GetAppResource<Color>("darktwo"),
						Text = GetTitleByCarName(car),
						FontSize = StyleManager.GetAppResource<double>("FontSize_14"),
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
						FontFamily = Styles.FontMyriadProRegular
					}
				};

				var reportBtn = new OverlayButton()
				{
					BindingContext = this,
					BackgroundColor = Color.Transparent
				};
				reportBtn.SetBinding(Button.CommandProperty, "SelectedCarCommand");
				reportBtn.CommandParameter = car;
				// On Android the Released event also executes the command with this row's car, in
				// addition to what the button's Command binding does.
				reportBtn.Released += (sender, args) =>
				{
					if (Device.RuntimePlatform == Device.Android)
					{
						reportBtn.Command?.Execute(reportBtn.CommandParameter);
					}
				};

				var checkMark = new Image
				{
					BindingContext = this,
					Source = "arrow_check_mark",
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				// The converter receives SelectedCar, with this row's car as its parameter, and
				// its result decides whether the check mark shows. It is re-evaluated whenever
				// SelectedCar changes.
				checkMark.SetBinding(IsVisibleProperty, new Binding("SelectedCar", BindingMode.Default, new SelectedCarFilterToIconVisibleConverter(), car));

				Children.Add(numberText, 0, 2, row, row + 1);
				Children.Add(checkMark, 1, 2, row, row + 1);

				Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = StyleManager.GetAppResource<Color>("pinkishGrey"), VerticalOptions = LayoutOptions.End}, 0, 2, row, row + 1);

				// Added last so it sits above the label, check mark and separator in the same cell
				// and takes taps anywhere on the row.
				Children.Add(reportBtn, 0, 2, row, row + 1);
			}
			catch (System.Exception ex)
			{
				// Any failure is only logged. The row definition may already have been added,
				// which leaves an empty row.
				System.Diagnostics.Debug.WriteLine(ex.Message);
			}
		}

		private void OnSelectedCarCommand(CarInfo carInfo)
		{
			SelectedCar = carInfo;
			// Clearing IsShowControl runs HandleIsShowControlChanged, which slides the list out of
			// view after the choice.
			IsShowControl = false;
		}

		async void AnimationControl()
		{
			if (IsShowControl)
			{
				await this.TranslateTo(0.0, 0.0, 250);
			}
			else
			{
				// Moves up by the recorded height plus a 20-unit margin, e.g. a list 300 units
				// tall ends at Y -320, fully above its top edge.
				await this.TranslateTo(0, -_controlHeight - 20, 250);
			}
		}

		private static void HandleIsShowControlChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var ctrl = (DropDownCarListControl)bindable;
			ctrl.Opacity = 1;
			ctrl.AnimationControl();
		}

		private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// A null or non-list value gives null, which UpdateLayout ignores, leaving the
			// previous rows in place. Only assigning a new value reaches here; adding to the same
			// list in place does not rebuild.
			var items = newValue as IList<CarInfo>;
			var control = bindable as DropDownCarListControl;
			control.UpdateLayout(items);
		}

		private void UpdateLayout(IList<CarInfo> items)
		{
			if (items == null) return;

			// Every child goes, header included, because the header is recreated below.
			while (this.Children.Count > 0)
			{
				this.Children.RemoveAt(0);
			}

			// Row definitions but the header's are cleared as well, because each row adds its own
			// definition and a rebuild would otherwise pile up extra rows.
			while (RowDefinitions.Count > 1)
			{
				this.RowDefinitions.RemoveAt(1);
			}

			var titleLabel = new Label
			{
				Text = Strings.General.ChooseCar,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			var closeImage = new ClickableContentView
			{
				BindingContext = this,
				Content = new Image
				{
					Source = "arrow_close",
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				}
			};
			closeImage.SetBinding(ClickableContentView.CommandProperty, nameof(HideControlCommand));

			this.Children.Add(titleLabel, 0, 2, 0, 1);
			this.Children.Add(closeImage, 1, 2, 0, 1);


			// Car rows start at 1, under the header. For example, three cars fill rows 1 to 3 and
			// the add row lands on row 4, for five row definitions in all.
			_rowCount = 1;

			foreach (var item in items)
			{
				AddItemToList(item, (_rowCount));
				_rowCount++;
			}

			BuildAddSystemButton(_rowCount);

			// Makes the grid measure and lay out the rebuilt rows again. If the height grows,
			// SizeChanged reruns the slide with the new height.
			this.InvalidateLayout();
			this.InvalidateMeasure();
			this.ForceLayout();
		}

		private void BuildAddSystemButton(int row)
		{
			try
			{
				// Same 54-unit height as the car rows; this row always comes last.
				RowDefinitions.Add(new RowDefinition { Height = 54.0 });
				var addCarButton = new ClickableContentView()
				{
					BindingContext = this,
					HeightRequest = 54.0,
					Content = new Label
					{
						TextColor = StyleManager.GetAppResource<Color>("darktwo"),
						Text = Strings.General.AddSystem,
						FontSize = StyleManager.GetAppResource<double>("FontSize_14"),
						HorizontalOptions = LayoutOptions.Center,
						VerticalOptions = LayoutOptions.Center,
						FontFamily = Styles.FontMyriadProRegular
					}
				};
				addCarButton.SetBinding(ClickableContentView.CommandProperty, nameof(AddCarCommand));

				Children.Add(addCarButton, 0, 2, row, row + 1);
                Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = StyleManager.GetAppResource<Color>("pinkishGrey"), VerticalOptions = LayoutOptions.End }, 0, 2, row, row + 1);
            }
			catch (System.Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex.Message);
			}
		}
	}
}
