/*
 * A schedule list cell that builds its content from its binding context. The content is a dark row
 * holding a delete icon, an autorun-type picker, a weekday picker and a time picker, lying over a
 * red delete label in the right column. Tapping the delete icon slides the row and a transparent
 * cover left by the label's width to reveal the label, and tapping the cover slides both back. The
 * label itself runs the context's ClickCommand with its Guid as the parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using MagnuM.Converters;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.ProjConstants;
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class ScheduleCellView : ContentView
	{
		StackLayout _horzDeleteActionStack;

		/// <summary>
		/// A new Command is created on every read. The view reads it once per build, when it
		/// assigns the delete button's command.
		/// </summary>
		public ICommand DeleteActionCommand { 
			get {
				return new Command(OnDeleteActionCommand);
			}
		}

		public ICommand CancelDeleteCommand { 
			get {
				return new Command(OnCancelDeleteCommand);
			}
		}

		BoxView _boxTransparent;
		Label _deleteLebel;

		void OnDeleteActionCommand()
		{
			// Both move by the label's width, so the cover still spans the row but no longer
			// overlaps the revealed label. The label stays tappable, while a tap anywhere else
			// hits the cover and cancels.
			_horzDeleteActionStack.TranslateTo(-_deleteLebel.Width, 0, AppConstants.ANIMATION_DURATION);
			_boxTransparent.TranslateTo(-_deleteLebel.Width, 0, AppConstants.ANIMATION_DURATION);
			// The cover takes taps only while the label is revealed; otherwise taps pass through
			// to the pickers.
			_boxTransparent.InputTransparent = false;
		}

		void OnCancelDeleteCommand()
		{
			_horzDeleteActionStack.TranslateTo(0, 0, AppConstants.ANIMATION_DURATION);
			_boxTransparent.TranslateTo(0, 0, AppConstants.ANIMATION_DURATION);

			_boxTransparent.InputTransparent = true;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// The whole tree and the fields are rebuilt for each non-null context. A null context
			// leaves the previous content in place.
			if (BindingContext != null)
			{
				var deleteImage = new Image()
				{
					Source = "schedule_delete",
					Margin = new Thickness(0, 0, 10, 0),
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.StartAndExpand
				};
				var deleteButon = new ClickableContentView()
				{
					Content = deleteImage,
					Command = DeleteActionCommand
				};

				var picker = new ButtonWithArrowForPicker
				{
					WidthRequest = 130,
					ItemsSource = (EAutorunType[])Enum.GetValues(typeof(EAutorunType)),
					EnablePicker = true
				};
				picker.SetBinding(ButtonWithArrowForPicker.DisplayedValueProperty, "Schedule");


				var days = new Queue<DayOfWeek>((DayOfWeek[])Enum.GetValues(typeof(DayOfWeek)));

				// Rotates the Sunday-first enum order until the culture's first day leads, e.g. a
				// Monday-first culture gives Monday to Sunday. The loop ends because
				// FirstDayOfWeek is always one of the seven values.
				while (days.Peek() != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
				{
					days.Enqueue(days.Dequeue());
				}

				var weekDayPicker = new ButtonWithArrowForPicker(new DayOfWeekConverter { Abbreviated = true }, DayOfWeek.Sunday)
				{
					Title = MagnuM.Resources.Strings.General.Schedule,
					WidthRequest = 40,
					ItemsSource = days.ToArray(),
					HorizontalOptions = LayoutOptions.EndAndExpand,
					EnablePicker = true
				};
				weekDayPicker.SetBinding(ButtonWithArrowForPicker.DisplayedValueProperty, "WeekDay", BindingMode.TwoWay);

				var timePicker = new ButtonTimePicker
				{
					HorizontalOptions = LayoutOptions.EndAndExpand
				};

				timePicker.SetBinding(ButtonTimePicker.TimeProperty, "TimeSchedule", BindingMode.TwoWay);

				_horzDeleteActionStack = new StackLayout()
				{
					Spacing = 8,
					Margin = new Thickness(0, 0, 0, 10),
					BackgroundColor = StyleManager.GetAppResource<Color>("darktwo"),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					Children = {
						deleteButon,
						picker,
						weekDayPicker,
						timePicker
					}
				};

				var grid = new Grid();
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.7, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.3, GridUnitType.Star) });

				_deleteLebel = new Label
				{
					Text = MagnuM.Resources.Strings.General.Delete,
					TextColor = StyleManager.GetAppResource<Color>("white"),
					FontSize = StyleManager.GetAppResource<double>("FontSize_15"),
					BackgroundColor = StyleManager.GetAppResource<Color>("tomato"),
					Margin = new Thickness(0, 0, 0, 10),
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};

				var clickableDeleteLabel = new ClickableContentView
				{
					Content = _deleteLebel
				};
				clickableDeleteLabel.SetBinding(ClickableContentView.CommandProperty, "ClickCommand");
				clickableDeleteLabel.SetBinding(ClickableContentView.CommandParameterProperty, "Guid");

				var tapTransparentBox = new TapGestureRecognizer()
				{
					Command = CancelDeleteCommand
				};

				_boxTransparent = new BoxView
				{
					BackgroundColor = Color.Transparent,
					InputTransparent = true
				};

				_boxTransparent.GestureRecognizers.Add(tapTransparentBox);

				// The order of adding sets the stacking: the delete label at the bottom, the
				// action row covering it, and the transparent cover on top.
				grid.Children.Add(clickableDeleteLabel, 1, 2, 0, 1);
				grid.Children.Add(_horzDeleteActionStack, 0, 2, 0, 1);
				grid.Children.Add(_boxTransparent, 0, 2, 0, 1);

				Content = grid;
			}
		}
	}
}
