/*
 * Shows a month calendar popup whose header labels and day cells are filled from code. The
 * constructor writes the current culture's weekday abbreviations into the header row once. After
 * that, each new MonthDaysTable value is copied by position into the day grid, and each cell takes
 * its binding context and tap command from the matching list entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MagnuM.ViewModels;
using System.Windows.Input;
using MagnuM.Views;

namespace MagnuM.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrackCalendarPopupView : PopupPage
	{
		public TrackCalendarPopupView ()
		{
			InitializeComponent ();


            var dayInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            var startDay = dayInfo.FirstDayOfWeek;
            var abbrDayNames = dayInfo.AbbreviatedDayNames;
            var labels = _abbreviatedDayNameLabelsStack.Children.Select(x => (Label)x).ToList();

            for (int l = 0; l < labels.Count; l++)
            {
                labels[l].Text = abbrDayNames[(int)startDay];
                // With Monday as the first day, the labels read indices 1 through 6, and then (6 +
                // 1) % 7 wraps to 0 for Sunday.
                startDay = (DayOfWeek)(((int)startDay + 1) % abbrDayNames.Length);
            }
        }

        #region -- Public Properties --

        public static readonly BindableProperty MonthDaysTableProperty = BindableProperty.Create(nameof(MonthDaysTable), typeof(IList<TrackDayInfoViewModel>), typeof(TrackCalendarPopupView), default(IList<TrackDayInfoViewModel>), BindingMode.OneWay,
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                // Assigning null or the same list instance leaves the grid as it is, so edits made
                // inside an already assigned list do not reach the cells.
                if (oldVal == newVal || newVal == null)
                    return;
                var control = (TrackCalendarPopupView)bindable;
                control.SetTrackDays((IList<TrackDayInfoViewModel>)newVal);
            });

        public IList<TrackDayInfoViewModel> MonthDaysTable
        {
            get { return (IList<TrackDayInfoViewModel>)GetValue(MonthDaysTableProperty); }
            set { SetValue(MonthDaysTableProperty, value); }
        }

        public static readonly BindableProperty BackgroundClickedCommandProperty = BindableProperty.Create(nameof(BackgroundClickedCommand), typeof(ICommand), typeof(TrackCalendarPopupView), default(ICommand), BindingMode.OneWay);

        public ICommand BackgroundClickedCommand
        {
            get { return (ICommand)GetValue(BackgroundClickedCommandProperty); }
            set { SetValue(BackgroundClickedCommandProperty, value); }
        }

        #endregion

        #region -- Private Helpers --

        private void SetTrackDays(IList<TrackDayInfoViewModel> newMonthDaysTable)
        {
            // Layout is deferred until every cell has been rebound.
            BatchBegin();
            // Grid child i takes list item i, so the list needs at least as many entries as the
            // grid has children, and each child must be a TrackCalendarDayCell.
            for (int i = 0; i < _calendarDaysGrid.Children.Count; i++)
            {
                var child = (Cells.TrackCalendarDayCell)this._calendarDaysGrid.Children[i];

                child.BindingContext = newMonthDaysTable[i];
                child.CellTapCommand = newMonthDaysTable[i].DayCellClickCommand;
            }
            BatchCommit();
        }

        #endregion
    }
}
