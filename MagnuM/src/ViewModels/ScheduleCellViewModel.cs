/*
 * One cell of an autorun schedule: a weekday, an autorun type, a time of day and a click command,
 * each raising a change notification when its value changes. Every new cell gets its own
 * identifier.
 */
using System;
using System.Windows.Input;
using MagnuM.Enums;

namespace MagnuM.ViewModels
{
    public class ScheduleCellViewModel : BaseViewModel
    {
        private DayOfWeek _weekDay;
        private EAutorunType _schedule;
        private TimeSpan _timeSchedule;
        private Guid _guid;
        private ICommand _clickCommand;

        public DayOfWeek WeekDay
        {
            get { return _weekDay; }
            set { SetProperty(ref _weekDay, value); }
        }

        public EAutorunType Schedule
        {
            get { return _schedule; }
            set { SetProperty(ref _schedule, value); }
        }

        public TimeSpan TimeSchedule
        {
            get { return _timeSchedule; }
            set { SetProperty(ref _timeSchedule, value); }
        }

        /// <summary>
        /// Unique identifier 
        /// </summary>
        public Guid Guid
        {
            get { return _guid; }
            set { SetProperty(ref _guid, value); }
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        /// <summary>
        /// A fresh Guid lets two cells with the same day, type and time still be told apart;
        /// assigning Guid later replaces it and notifies.
        /// </summary>
        public ScheduleCellViewModel()
        {
            Guid = Guid.NewGuid();
        }
    }
}
