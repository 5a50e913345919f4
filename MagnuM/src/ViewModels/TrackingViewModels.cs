/*
 * Drives a calendar popup for picking a track day. On navigation it receives the days that have
 * tracks and, optionally, the day currently shown. It then builds a six-row grid of day cells for
 * the shown month, starting on the culture's first weekday, and the arrow commands move the month,
 * which rebuilds the grid. Tapping a day that has tracks publishes its date through the event
 * aggregator and closes the popup; tapping the background only closes it. Each cell view model
 * carries its date, whether it has tracks, whether it is the displayed day, and the shared click
 * command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Events;
using Prism.Navigation;
using MagnuM.Enums;
using MagnuM.Events;
using MagnuM.Domain.Tracker;
using MagnuM.Helpers;
using System.Globalization;

namespace MagnuM.ViewModels
{
    public class TrackCalendarPopupViewModel : BaseViewModel, INavigatingAware
    {
        /// <summary>
        /// Six weeks fit any month: 31 days starting on the last weekday take 1 + 4×7 + 2 cells,
        /// which is six rows.
        /// </summary>
        private const int ROW_NUMBER_IN_DAYS_TABLE = 6;

        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationService _navigationService;

        private DateTime? _currentDate;
        /// <summary>
        /// Stored without the time part, so Contains matches by calendar day.
        /// </summary>
        private ISet<DateTime> _activeDays;

        private DateTime _showedMonth;

        private ICommand _leftArrowCmd;
        private ICommand _rightArrowCmd;
        private ICommand _dayCellClickedCommand;
        private ICommand _backgroundClickedCommand;

        public TrackCalendarPopupViewModel(IEventAggregator eventAggregator, INavigationService navigationService)
        {
            _eventAggregator = eventAggregator;
            _navigationService = navigationService;
        }
        public DateTime ShowedMonth
        {
            get => _showedMonth;
            private set
            {
                if (!SetProperty(ref _showedMonth, value)) return;
                // The grid is computed from ShowedMonth, so every real month change re-notifies
                // it.
                RaisePropertyChanged(nameof(MonthDaysTable));
            }
        }
        public IList<TrackDayInfoViewModel> MonthDaysTable
        {
            get
            {
                // Null until OnNavigatingTo has run, and then the view gets no grid.
                if (_activeDays == null) return null;

                DateTimeFormatInfo dayTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
                int daysInWeek = dayTimeFormat.DayNames.Length;

                DateTime firstDayInMonth = GetFirstDayInMonth(ShowedMonth);
                DateTime lastDayInMonth = GetLastDayInMonth(ShowedMonth);

                DayOfWeek firstDayOfWeek = dayTimeFormat.FirstDayOfWeek;
                // The weekday just before the first weekday, wrapping around: with Monday (1)
                // first, (1 - 1 + 7) % 7 = 0 gives Sunday.
                DayOfWeek lastDayOfWeek = (DayOfWeek)(((int)dayTimeFormat.FirstDayOfWeek - 1 + daysInWeek) % daysInWeek);

                DateTime firstCell;
                // A month can start on the first weekday and end on the last one only if it has 28
                // days. It then fills exactly four rows, so the grid starts a full week earlier to
                // get one padding row before and one after.
                if (firstDayInMonth.DayOfWeek == firstDayOfWeek && lastDayInMonth.DayOfWeek == lastDayOfWeek)
                {
                    firstCell = firstDayInMonth.AddDays(-daysInWeek);
                }
                else
                {
                    // Otherwise, step back to the first weekday on or before day 1. For example,
                    // with a Monday-first culture and a month starting on Thursday (4), (4 - 1 +
                    // 7) % 7 = 3 days back.
                    firstCell = firstDayInMonth.AddDays(-(((int)firstDayInMonth.DayOfWeek - (int)firstDayOfWeek + daysInWeek) % daysInWeek));
                }

                // 7 × 6 = 42 cells.
                var monthSource = new List<TrackDayInfoViewModel>(daysInWeek * ROW_NUMBER_IN_DAYS_TABLE);
                for (int i = 0; i < daysInWeek * ROW_NUMBER_IN_DAYS_TABLE; i++)
                {
                    DateTime day = firstCell.AddDays(i);
                    // firstCell is at midnight, and both checks compare dates only, so times in
                    // the inputs do not matter.
                    monthSource.Add(new TrackDayInfoViewModel(day, _activeDays.Contains(day.Date),
                        _currentDate.HasValue && _currentDate.Value.Date == day.Date, DayCellClickedCommand));
                }
                return monthSource;

            }
        }

        public ICommand LeftArrowCmd => _leftArrowCmd ?? (_leftArrowCmd = new Command(OnLeftArrowCmd));
        public ICommand RightArrowCmd => _rightArrowCmd ?? (_rightArrowCmd = new Command(OnRightArrowCmd));
        public ICommand DayCellClickedCommand => _dayCellClickedCommand ?? (_dayCellClickedCommand = SingleExecutionCommand.FromAsyncFunc(OnDayCellClickedCommandAsync));
        public ICommand BackgroundClickedCommand => _backgroundClickedCommand ?? (_backgroundClickedCommand = SingleExecutionCommand.FromAsyncFunc(OnBackgroundClickedCommandAsync));

        public void OnNavigatingTo(NavigationParameters parameters)
        {
            // activeDays is required and must be non-empty, or navigation throws; dates that
            // differ only in time collapse into one day.
            if (parameters.GetValue<DateTime[]>("activeDays") == null)
                throw new ArgumentNullException("activeDays");

            _activeDays = new HashSet<DateTime>(parameters.GetValue<DateTime[]>("activeDays").Select(x => x.Date));
            if (_activeDays.Count == 0) throw new ArgumentException("activeDays is empty!");

            // currentDate is optional, and a missing key leaves null. A stored value that is not a
            // DateTime makes the cast throw.
            parameters.TryGetValue("currentDate", out object currentDate);
            _currentDate = (DateTime?)currentDate;

            // Opens on the month of the current date, or on today's month when none was passed.
            ShowedMonth = _currentDate ?? DateTime.Now;
        }

        /// <summary>
        /// AddMonths clamps the day, so 31 March minus one month gives the last day of February;
        /// the grid uses only year and month.
        /// </summary>
        private void OnLeftArrowCmd() =>
            ShowedMonth = ShowedMonth.AddMonths(-1);

        private void OnRightArrowCmd() =>
            ShowedMonth = ShowedMonth.AddMonths(1);

        private async Task OnDayCellClickedCommandAsync(object parameter)
        {
            var day = parameter as TrackDayInfoViewModel;
            if (!day.IsActive) return;

            // A cell that is not the displayed day switches to Selection mode before the date is
            // published and the popup closes.
            if (!day.IsCurrentForTrackDisplay) day.Mode = ETrackCalendarCellMode.Selection;

            _eventAggregator.GetEvent<TrackDaySelectedEvent>().Publish(day.Day);

            // Inactive cells return earlier, so only a tap on a day with tracks closes the popup
            // from here.
            await _navigationService.PopupGoBackAsync();
        }

        private async Task OnBackgroundClickedCommandAsync()
        {
            await _navigationService.PopupGoBackAsync();
        }

        private DateTime GetFirstDayInMonth(DateTime date) =>
            new DateTime(date.Year, date.Month, 1);

        private DateTime GetLastDayInMonth(DateTime date)
        {
            DateTime nextMonthSameDay = date.AddMonths(1);
            // First day of the following month minus one day; for a leap-year February, this gives
            // the 29th.
            return new DateTime(nextMonthSameDay.Year, nextMonthSameDay.Month, 1).AddDays(-1);
        }
    }

    /// <summary>
    /// One calendar cell. Day, IsActive and IsCurrentForTrackDisplay are fixed at construction, and
    /// only Mode changes afterwards.
    /// </summary>
    public sealed class TrackDayInfoViewModel : Prism.Mvvm.BindableBase
    {
        private ETrackCalendarCellMode _mode;
        private readonly ICommand _dayCellClickCommand;

        public DateTime Day { get; private set; }
        public bool IsActive { get; private set; }
        public bool IsCurrentForTrackDisplay { get; private set; }

        public ETrackCalendarCellMode Mode
        {
            get => _mode;
            set => SetProperty(ref _mode, value);
        }

        public ICommand DayCellClickCommand => _dayCellClickCommand;

        #region CTOR

        public TrackDayInfoViewModel(DateTime day, bool isActive, bool isCurrentForTrackDisplay, ICommand dayCellClickCommand)
        {
            // Required because every cell exposes it for its tap binding.
            if (dayCellClickCommand == null) throw new ArgumentNullException(nameof(dayCellClickCommand));

            Day = day;
            IsActive = isActive;
            IsCurrentForTrackDisplay = isCurrentForTrackDisplay;
            _dayCellClickCommand = dayCellClickCommand;

            // The displayed day starts in Current mode; other cells keep the enum's default value.
            if (IsCurrentForTrackDisplay) Mode = ETrackCalendarCellMode.Current;
        }

        #endregion
    }
}
