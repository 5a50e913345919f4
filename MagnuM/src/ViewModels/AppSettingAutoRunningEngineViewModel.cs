/*
 * Backs the automatic engine start page, which covers three range-based triggers (engine warm-up,
 * cabin cooling and battery charge), an engine work duration and a weekly start schedule. The
 * constructor builds the trigger items and an empty schedule collection, then subscribes to the
 * matching system manager properties so that incoming values are copied into the page state.
 * OnNavigatedTo re-reads the triggers and the work duration. OnNavigatedFrom packs the current
 * page state into setting objects and passes them to the system manager in one send call. The
 * trigger items are addressed by fixed index throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models.AutomaticEngineStart;
using MagnuM.ProjConstants;
using MagnuM.Resources;
using Strings = MagnuM.Resources.Strings;
using MagnuM.Services.SystemManager;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class AppSettingAutoRunningEngineViewModel : BaseViewModel, INavigatedAware
    {
        #region Private members
        private readonly INavigationService _navigationService;
        private readonly ISystemManager _systemManager;
        private IList<EngineDetailViewModel> _engineItems;
        private bool _isOpenedState;
        private bool _isOpenedScheduleState;
        private ObservableCollection<ScheduleCellViewModel> _scheduleItems;

        private ICommand _backCommand;
        #endregion

        #region Constructors
        public AppSettingAutoRunningEngineViewModel(ISystemManager systemManager, INavigationService navigationService)
        {
            // Index 0 is warm-up, 1 is cabin cooling and 2 is battery charge. The three Update
            // methods and OnNavigatedFrom depend on these positions, so reordering this list
            // changes which setting each item sends and receives.
            _engineItems = new List<EngineDetailViewModel>
            {
                // Engine preheating
                new EngineDetailViewModel(-40, 8, 30, 90)
                {
                    Title = Strings.General.EngineWarming,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorSunYellow"),
                    ImageSource = "automatic_start_engine_heat",
                    IsHiddenContent = true,
                    EngineUnits = ESettingsUnits.Celsius,
                },
                // salon cooling
                new EngineDetailViewModel(20, 60, 17, 30)
                {
                    Title = Strings.General.SalonCooling,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorGreenyBlue"),
                    ImageSource = "automatic_start_interior_cooling",
                    IsHiddenContent = true,
                    EngineUnits = ESettingsUnits.Celsius,
                },
                // battery charge
                new EngineDetailViewModel(11, 13, 12.8f, 14.2f)
                {
                    Title = Strings.General.BatteryCharge,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorAlgaeGreen"),
                    ImageSource = "automatic_start_battery_charge",
                    IsHiddenContent = true,
                    EngineUnits = ESettingsUnits.Volts,
                },
            };

            // Created before Subscribe because the ScheduledList callback clears and refills this
            // collection.
            _scheduleItems = new ObservableCollection<ScheduleCellViewModel>();

            _navigationService = navigationService;
            _systemManager = systemManager;

            // Called last because the subscription callbacks write into _engineItems and
            // ScheduleItems. Both must already exist if the system manager invokes a callback
            // during subscription.
            Subscribe();
        }
        #endregion


        #region Binding properties

        public IList<EngineDetailViewModel> EngineItems
        {
            get => _engineItems;
            set => SetProperty(ref _engineItems, value);
        }

        public bool IsOpenedState
        {
            get => _isOpenedState;
            set => SetProperty(ref _isOpenedState, value);
        }

        public bool IsOpenedScheduleState
        {
            get => _isOpenedScheduleState;
            set => SetProperty(ref _isOpenedScheduleState, value);
        }

        /// <summary>
        /// Computed on each read and never raised by itself. Every method that adds, removes or
        /// reloads schedule cells raises "CanAddNewScheduleItem" by name so the view re-evaluates
        /// it.
        /// </summary>
        public bool CanAddNewScheduleItem => ScheduleItems.Count < AppConstants.MAX_SCHEDULE_LENGTH;

        public ObservableCollection<ScheduleCellViewModel> ScheduleItems
        {
            get => _scheduleItems;
            set => SetProperty(ref _scheduleItems, value);
        }

        #endregion


        #region Commands
        public ICommand BackCommand => _backCommand ?? (_backCommand = SingleExecutionCommand.FromAsyncFunc(OnBackCommand));
        #endregion

        #region Binding engine work duration

        public ESettingsUnits EngineWorkDurationUnits => ESettingsUnits.Minutes;

        private byte _engineWorkDuration;
        public byte EngineWorkDuration
        {
            get => _engineWorkDuration;
            set => SetProperty(ref _engineWorkDuration, value);
        }

        /// <summary>
        /// The 1 to 40 minute bounds are only exposed for binding; the EngineWorkDuration setter
        /// does not clamp to them.
        /// </summary>
        public byte MinMinutesValue => 1;

        public byte MaxMinutesValue => 40;

        #endregion


        #region Binding engine scheduled list

        /// <summary>
        /// A new Command instance is built each time this property is read.
        /// </summary>
        public ICommand AddActionCommand => new Command(OnAddActionCommand);

        public ICommand DeleteButtonCommand => new Command(OnDeleteButtonCommand);

        #endregion

        #region Methods
        public void OnNavigatedTo(NavigationParameters parameters)
        {
            // The schedule list is not re-read here; it is refreshed only through the
            // ScheduledList subscription.
            UpdateEngineWorkDurationState();
            UpdateEnginePreheatingState();
            UpdateSalonCoolingState();
            UpdateBatteryChargeState();
        }

        public void OnNavigatedFrom(NavigationParameters parameters)
        {
            var workDurationConfig = new EngineWorkDuration
            {
                EngineWorkDurationOn = this.IsOpenedState,
                EngineWorkDurationValue = this.EngineWorkDuration,
            };

            // Uses the fixed item order set up in the constructor.
            var engineWarmUpConfig = CreateEngineControlInstanse(_engineItems[0]);
            var salonCoolingConfig = CreateEngineControlInstanse(_engineItems[1]);
            var batteryChargeConfig = CreateEngineControlInstanse(_engineItems[2]);

            // Stays null when the schedule section is closed, so a closed section sends null
            // instead of the cells it still holds.
            IList<AutorunEngineScheduleItem> autorunEngineScheduleItems = null;
            if (this.IsOpenedScheduleState)
            {
                // Each cell maps one-to-one to a schedule item carrying its day, start time and
                // autorun type. The cell's Guid and click command are not sent.
                autorunEngineScheduleItems = ScheduleItems.Select(scheduled =>
                {
                    return new AutorunEngineScheduleItem
                    {
                        WeekDay = scheduled.WeekDay,
                        StartTime = scheduled.TimeSchedule,
                        AutorunType = scheduled.Schedule,
                    };
                }).ToList();
            }
            // The returned task is not awaited, so leaving the page does not wait for the send to
            // finish.
            _systemManager.SendAutomaticEngineStartSettingsAsync(workDurationConfig, engineWarmUpConfig, salonCoolingConfig, batteryChargeConfig, autorunEngineScheduleItems);
        }

        /// <summary>
        /// Copies the item's autorun and autostop flags and thresholds into the on-range and
        /// off-range fields; UpdateEngineItem performs the reverse mapping.
        /// </summary>
        private EngineRunRangedSetting CreateEngineControlInstanse(EngineDetailViewModel vm)
        {
            return new EngineRunRangedSetting
            {
                IsOnRangeActive = vm.IsAutorunEnabled,
                OnRangeValue = vm.AutorunValue,
                IsOffRangeActive = vm.IsAutostopEnabled,
                OffRangeValue = vm.AutostopValue
            };
        }

        private Task OnBackCommand()
        {
            return _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Each callback ignores its argument and re-reads the property inside its update method.
        /// OnNavigatedTo and change notifications therefore share one mapping routine per setting.
        /// </summary>
        private void Subscribe()
        {
            // engine preheating
            _systemManager.WeakSubscribeToExtProperty<EngineRunRangedSetting>("EngineWarmUp", prop => UpdateEnginePreheatingState());
            // cooling salon
            _systemManager.WeakSubscribeToExtProperty<EngineRunRangedSetting>("SalonCooling", prop => UpdateSalonCoolingState());
            // battery charge
            _systemManager.WeakSubscribeToExtProperty<EngineRunRangedSetting>("BatteryCharge", prop => UpdateBatteryChargeState());
            // Engine work duration
            _systemManager.WeakSubscribeToExtProperty<EngineWorkDuration>("EngineWorkDuration", prop => UpdateEngineWorkDurationState());
            // Scheduled work list engine
            _systemManager.WeakSubscribeToExtProperty<IList<AutorunEngineScheduleItem>>("ScheduledList", prop => UpdateEngineScheduledsState());
        }


        private void UpdateEngineScheduledsState()
        {
            var properties = _systemManager.GetProperty<IList<AutorunEngineScheduleItem>>("ScheduledList");

            // Cleared before the null check, so a missing or empty list leaves no stale cells
            // behind.
            ScheduleItems.Clear();
            if (properties == null || !properties.Any())
            {
                base.RaisePropertyChanged("CanAddNewScheduleItem");
                // An empty or missing schedule closes the section; a non-empty one opens it at the
                // end of the method.
                IsOpenedScheduleState = false;
                return;
            }

            foreach (var schedule in properties)
            {
                // Incoming cells get the same delete handler as cells the user adds, so both kinds
                // are removed through their Guid in the same way.
                var scheduled = new ScheduleCellViewModel
                {
                    WeekDay = schedule.WeekDay,
                    TimeSchedule = schedule.StartTime,
                    Schedule = schedule.AutorunType,
                    ClickCommand = new Command(OnDeleteButtonCommand),
                };
                ScheduleItems.Add(scheduled);
            }
            base.RaisePropertyChanged("CanAddNewScheduleItem");
            IsOpenedScheduleState = true;
        }


        private void UpdateEnginePreheatingState()
        {
            var properties = _systemManager.GetProperty<EngineRunRangedSetting>("EngineWarmUp");
            UpdateEngineItem(_engineItems[0], properties);
        }
        private void UpdateSalonCoolingState()
        {
            var properties = _systemManager.GetProperty<EngineRunRangedSetting>("SalonCooling");
            UpdateEngineItem(_engineItems[1], properties);
        }
        private void UpdateBatteryChargeState()
        {
            var properties = _systemManager.GetProperty<EngineRunRangedSetting>("BatteryCharge");
            UpdateEngineItem(_engineItems[2], properties);
        }

        private void UpdateEngineItem(EngineDetailViewModel detailVM, EngineRunRangedSetting engineControlConfig)
        {
            // With a configuration present, both enabled flags and both thresholds are copied.
            if (engineControlConfig != null)
            {
                detailVM.IsAutorunEnabled = engineControlConfig.IsOnRangeActive;
                detailVM.AutorunValue = engineControlConfig.OnRangeValue;
                detailVM.IsAutostopEnabled = engineControlConfig.IsOffRangeActive;
                detailVM.AutostopValue = engineControlConfig.OffRangeValue;
            }
            else
            {
                // Without a configuration, only the two values are reset to the item's minimums;
                // the enabled flags keep whatever state they had.
                detailVM.AutorunValue = detailVM.MinimalAutorunValue;
                detailVM.AutostopValue = detailVM.MinimalAutostopValue;
            }
        }

        private void UpdateEngineWorkDurationState()
        {
            var properties = _systemManager.GetProperty<EngineWorkDuration>("EngineWorkDuration");

            // A null value leaves the current toggle and duration untouched, whereas the trigger
            // items fall back to their minimums.
            if (properties != null)
            {
                IsOpenedState = properties.EngineWorkDurationOn;
                EngineWorkDuration = properties.EngineWorkDurationValue;
            }
        }

        private void OnAddActionCommand()
        {
            // A new cell starts on the current culture's first day of the week, with by-time type,
            // at 12:00.
            ScheduleItems.Add(new ScheduleCellViewModel
            {
                WeekDay = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek,
                Schedule = EAutorunType.ByTime,
                TimeSchedule = new TimeSpan(12, 00, 0),
                ClickCommand = new Command(OnDeleteButtonCommand),
            });
            base.RaisePropertyChanged("CanAddNewScheduleItem");
        }

        private void OnDeleteButtonCommand(object obj)
        {
            // obj must be a boxed Guid of an existing cell. The unboxing cast throws for any other
            // type, and First throws InvalidOperationException when no cell matches.
            ScheduleItems.Remove(ScheduleItems.First(n => n.Guid == (Guid)obj));
            base.RaisePropertyChanged("CanAddNewScheduleItem");
        }
        #endregion
    }
}
