/*
 * A calendar control that labels its weekday header in the current culture, starting from that
 * culture's first day of the week, and gives every day cell in the grid one shared tap command. A
 * tap finds the cell whose Day equals the tapped date and moves that cell to its next mode.
 * Setting CurrentDate also copies the value into CurrentMonth, and the constructor sets
 * CurrentDate to now after the cells are wired.
 */
using System;
using MagnuM.Cells;
using MagnuM.Enums;
using NControl.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
 
namespace MagnuM.Controls
{
    public partial class CustomCalendarView : NControlView
    {
        /// <summary>
        /// The default list is built once, when this static field is registered, so every view that
        /// never sets ActiveDays reads that same list instance.
        /// </summary>
        public static readonly BindableProperty ActiveDaysProperty = BindableProperty.Create("ActiveDays",
            typeof(List<DateTime>),
            typeof(CustomCalendarView),
            new List<DateTime>(),
            BindingMode.OneWay,
            null,
            (b, o, n) => { });

        public List<DateTime> ActiveDays
        {
            get => (List<DateTime>)GetValue(ActiveDaysProperty);
            set => SetValue(ActiveDaysProperty, value);
        }


        public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create("CurrentDate", typeof(DateTime), typeof(CustomCalendarView),
            default(DateTime),
            BindingMode.OneWay,
            null,
            (b, o, n) =>
            {
                if (o == n)
                    return;

                // CurrentMonth receives the whole new value, time of day included, and is not
                // reduced to the first of the month.
                b.SetValue(CurrentMonthProperty, n);
            });
        /// <summary>
        /// sets or gets the selected date of this calendar view.
        /// </summary>
        public DateTime CurrentDate
        {
            get => (DateTime)GetValue(CurrentDateProperty);
            set => SetValue(CurrentDateProperty, value);
        }

        public static readonly BindableProperty CurrentMonthProperty = BindableProperty.Create("CurrentMonth", typeof(DateTime), typeof(CustomCalendarView),
            default(DateTime),
            BindingMode.OneWay,
            null,
            (b, o, n) => { });
        /// <summary>
        /// sets or gets the current month of this calendar view.
        /// </summary>
        public DateTime CurrentMonth
        {
            get => (DateTime)GetValue(CurrentMonthProperty);
            set => SetValue(CurrentMonthProperty, value);
        }

        public static readonly BindableProperty CellTapCommandProperty = BindableProperty.Create("CellTapCommand",
            typeof(ICommand),
            typeof(CustomCalendarView),
            null,
            BindingMode.OneWay);
        /// <summary>
        /// sets or gets the command to execute when a cell was tapped.
        /// </summary>
        public ICommand CellTapCommand
        {
            get => (ICommand)GetValue(CellTapCommandProperty);
            set => SetValue(CellTapCommandProperty, value);
        }

        public CustomCalendarView()
        {
            InitializeComponent();
            var dtfi = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            var calenderDayPosition = dtfi.FirstDayOfWeek;
            var dayNames = dtfi.AbbreviatedDayNames;
            // Every child of the header stack is cast to Label, so any other kind of child throws
            // here.
            var labels = _abbreviatedDayNameLabelsStack.Children.Select(x => (Label)x).ToList();
            for (int i = 0; i < labels.Count; i++)
            {
                labels[i].Text = dayNames[(int)calenderDayPosition];
                // Moves to the next weekday and wraps. For example, if the week starts on Monday
                // (1), the labels read Monday to Saturday, and then (6 + 1) % 7 = 0 gives Sunday
                // for the last label.
                calenderDayPosition = (DayOfWeek)(((int)calenderDayPosition + 1) % dayNames.Length);
            }
            CellTapCommand = new Command(tappedDay =>
            {
                // The match compares the full DateTime, including time. First throws if no cell in
                // the grid has that exact Day.
                var cell = (TrackCalendarDayCell)_calendarDaysGrid.Children.First(x => ((TrackCalendarDayCell)x).Day == (DateTime)tappedDay);
                // Adds one to the enum's integer value and wraps past the last declared mode back
                // to the first.
                cell.CellMode = (ETrackCalendarCellMode)(((int)cell.CellMode + 1) % Enum.GetValues(typeof(ETrackCalendarCellMode)).Length);
            });
            // This loop comes after the assignment above, so every cell receives the command built
            // there.
            foreach (var dayCell in _calendarDaysGrid.Children.Select(x => (TrackCalendarDayCell)x)) {
                dayCell.CellTapCommand = CellTapCommand;
            }
            // Assigning this runs the changed callback, which also sets CurrentMonth to the same
            // value.
            CurrentDate = DateTime.Now;
        }
    }
}
