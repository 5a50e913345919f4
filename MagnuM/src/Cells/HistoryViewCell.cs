/*
 * Builds a list cell for one history entry: a type icon, a date and a description, laid out in a
 * grid above a thin separator line. The image and both labels take their values from the binding
 * context through converters. HasDate is bound to the context's HasDate, and OnPropertyChanged
 * reacts to changes in it by adjusting the date label's line height and, when there is no date,
 * the grid's columns.
 */
using MagnuM.Controls;
using MagnuM.Converters;
using MagnuM.Converters.HistoryConverters;
using MagnuM.Helpers;
using Xamarin.Forms;

namespace MagnuM.Cells
{
	public class HistoryViewCell : ViewCell
	{
		/// <summary>
		/// Defaults to true, so the three-column layout stays in place until the binding reports
		/// false.
		/// </summary>
		public static readonly BindableProperty HasDateProperty = BindableProperty.Create("HasDate", typeof(bool), typeof(HistoryViewCell), true);
		public bool HasDate
		{
			get { return (bool)GetValue(HasDateProperty); }
			set
			{
				SetValue(HasDateProperty, value);
			}
		}

		private Grid _mainGrid;

		private ExtendedLabel _dateLabel;

		public HistoryViewCell()
		{
			SetBinding(HasDateProperty, new Binding("HasDate", BindingMode.TwoWay));

			// The second row is one unit high and holds only the separator; the star widths split
			// the first row 13%, 25% and 62%, since they sum to 1.
			_mainGrid = new Grid
			{
				Padding = new Thickness(0, 15, 0, 0),
				RowSpacing = 10,
				RowDefinitions =
				{
					new RowDefinition(),
					new RowDefinition {Height = 1},
				},
				ColumnDefinitions =
				{
					new ColumnDefinition {Width = new GridLength(0.13, GridUnitType.Star)},
					new ColumnDefinition {Width = new GridLength(0.25, GridUnitType.Star)},
					new ColumnDefinition {Width = new GridLength(0.62, GridUnitType.Star)},
				}
			};

			var typeImage = new Image()
			{
				Margin = new Thickness(10, 0, 0, 0),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};
			typeImage.SetBinding(Image.SourceProperty,
				new Binding("Type", BindingMode.Default, new HistoryTypeToIconConverter()));

			_dateLabel = new ExtendedLabel()
			{
				FontSize = 12,
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = StyleManager.GetAppResource<Color>("white"),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Center,
				LineHeight = Device.OnPlatform(6d, 1.5, 6d),
			};
			_dateLabel.SetBinding(Label.TextProperty,
				new Binding("Date", BindingMode.Default, new DateTimeToHistroryDateConverter()));

			var commentLabel = new ExtendedLabel()
			{
				FontSize = 15,
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = StyleManager.GetAppResource<Color>("white"),
				LineHeight = Device.OnPlatform(6d, 1.5, 6d),
			};
			commentLabel.SetBinding(Label.TextProperty,
				new Binding("DescriptionType", BindingMode.Default, new DescriptionTypeToTextConverter()));

			var separatorView = new BoxView
			{
				BackgroundColor = StyleManager.GetAppResource<Color>("dark"),
			};

			_mainGrid.Children.Add(typeImage, 0, 0);
			_mainGrid.Children.Add(_dateLabel, 1, 0);
			_mainGrid.Children.Add(commentLabel, 2, 0);
			// Left 0, right 3, top 1, bottom 2: the separator spans all three columns of the
			// second row.
			_mainGrid.Children.Add(separatorView, 0, 3, 1, 2);

			View = _mainGrid;
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == HasDateProperty.PropertyName)
			{
				_dateLabel.LineHeight = (double) new HasDateToLineHeightConverter().Convert(HasDate, this.GetType(), null, null);
			}

			// Collapses the date column to zero width and gives its share to the comment column,
			// so the star total stays 0.13 + 0.87 = 1.
			if (HasDateProperty.PropertyName == propertyName && !HasDate)
			{
				var columnDefinitions = new ColumnDefinitionCollection();

				columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.13, GridUnitType.Star) });
				columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
				columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.87, GridUnitType.Star) });

				_mainGrid.ColumnDefinitions = columnDefinitions;
			}
		}
	}
}
