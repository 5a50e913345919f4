/*
 * Drives the main car-control screen by turning values from the system manager into bindable state
 * for the view. The constructor reads the car model once, builds the left command menu, the right
 * navigation menu and the two indicator lists (keeping only what the model supports), and then
 * subscribes to property changes. Those change handlers update display properties, flip left-menu
 * items between their on and off commands through PropertyState, and recompute the three main
 * buttons in UpdateMainButtonState. User actions come back as ECarExecuteCommand values that are
 * confirmed where needed and passed to the system manager. Right-panel items either log out or
 * request root navigation through the event aggregator and wait for its completion event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MagnuM.Enums;
using MagnuM.Events;
using MagnuM.Executors.Logout;
using MagnuM.Helpers;
using MagnuM.Interfaces;
using MagnuM.Models;
using MagnuM.Objects;
using MagnuM.ProjConstants;
using Strings = MagnuM.Resources.Strings;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    /// <summary>
    /// Implements IDestructible so Destroy can drop the aggregator subscription made in the
    /// constructor.
    /// </summary>
    public class MainViewModel : BaseViewModel, IDestructible
    {
        private const int BACKGROUND_WORK_EMULATION_DELAY = 3000;

        /// <summary>
        /// ChooseVisibleSignalLevel returns the Value of the first row whose inclusive Begin..End
        /// range holds the raw reading. The rows run without gaps from 0 to ushort.MaxValue, so any
        /// reading finds a row. Example: 15 falls in 11..30 and shows 3, 31 shows 4, and 32 or more
        /// shows 0, the same as a reading of 0.
        /// </summary>
        private static readonly SignalLevelData[] GSM_GIGNAL_LEVELS = new[]
        {
            new SignalLevelData(0, 0, 0),
            new SignalLevelData(1, 1, 1),
            new SignalLevelData(2, 10, 2),
            new SignalLevelData(11, 30, 3),
            new SignalLevelData(31, 31, 4),
            new SignalLevelData(32, ushort.MaxValue, 0)
        };

        /// <summary>
        /// Same lookup as the GSM table, with different bounds. Example: a reading of 6 falls in
        /// 5..7 and shows 2, and any reading of 12 or more shows the top value 4.
        /// </summary>
        private static readonly SignalLevelData[] GPS_GIGNAL_LEVELS = new[]
        {
            new SignalLevelData(0, 2, 0),
            new SignalLevelData(3, 4, 1),
            new SignalLevelData(5, 7, 2),
            new SignalLevelData(8, 11, 3),
            new SignalLevelData(12, ushort.MaxValue, 4)
        };
        private readonly INavigationService _navigationService;
        private readonly ISystemManager _systemManager;
        private readonly ISystemModelSwitchService _systemModelSwitchService;
        private readonly IUserDialogs _userDialogsService;
        private readonly ILogoutExecutor _logoutExecutor;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Read once in the constructor. Every feature check in this class uses it, so the menus
        /// and indicator lists built at construction are not rebuilt if the model changes later.
        /// </summary>
        private readonly EModelSystem _modelSystem;
        /// <summary>
        /// Replaced for each right-panel navigation. Its task is what the right-panel command
        /// returns, and it completes when the root navigation completed event arrives.
        /// </summary>
        private TaskCompletionSource<int> _rightPanelCommandTcs;

        /// <summary>
        /// Channel names from the latest non-null AdditionalChannelNames value, kept so
        /// UpdateAdditionalChannels can rebuild the titles whenever a channel's on state changes.
        /// They stay null until the first such value arrives.
        /// </summary>
        string _addCh1Name = default;
        string _addCh2Name = default;
        string _addCh3Name = default;

        public MainViewModel(ISystemModelSwitchService systemModelSwitchService,
            INavigationService navigationService,
            ISystemManager systemManager,
            IUserDialogs userDialogsService,
            ILogoutExecutor logoutExecutor,
            IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _systemManager = systemManager;
            _systemModelSwitchService = systemModelSwitchService;
            _userDialogsService = userDialogsService;
            _logoutExecutor = logoutExecutor;
            _eventAggregator = eventAggregator;

            // Properties are read by name through GetProperty; nameof keeps the key tied to the
            // system manager member it refers to.
            _modelSystem = _systemManager.GetProperty<EModelSystem>(nameof(_systemManager.ModelSystem));
            // The car name is read only here and has no change subscription, so it stays fixed for
            // the life of this view model.
            CarName = _systemManager.CarName;
            IsLastUpdateSystemDataVisible = _systemModelSwitchService.GetIsModelFeature(_modelSystem, EModelFeature.LastUpdateSystemData);

            // InitLeftCommand must run before Subscribe, because the handlers call PropertyState
            // and UpdateAdditionalChannels, and both enumerate LeftMenuItems.
            InitRightCommand();
            InitLeftCommand();
            InitBottomIndicatorsStatusBar();
            InitTopIndicatorsStatusBar();
            Subscribe();

            // This is the only subscription that Destroy removes.
            _eventAggregator.GetEvent<RootNavigationCompletedEvent>().Subscribe(OnRootNavigationCompletedEvent);
        }

        public void Destroy()
        {
            // Detaches the completion handler so a later navigation cannot complete this
            // instance's pending right-panel task.
            _eventAggregator.GetEvent<RootNavigationCompletedEvent>().Unsubscribe(OnRootNavigationCompletedEvent);
        }

        #region -- Public properties --
        ObservableCollection<MenuSourceItem> leftMenuItems;
        public ObservableCollection<MenuSourceItem> LeftMenuItems
        {
            get => leftMenuItems;
            set => SetProperty(ref leftMenuItems, value);
        }

        ObservableCollection<MenuSourceItem> rightMenuItems;
        public ObservableCollection<MenuSourceItem> RightMenuItems
        {
            get => rightMenuItems;
            set => SetProperty(ref rightMenuItems, value);
        }

        /// <summary>
        /// Holds the features the bottom status bar should show, in the order
        /// InitBottomIndicatorsStatusBar lists them.
        /// </summary>
        IList<EModelFeature> bottomIndicatorsStatusBarItems;
        public IList<EModelFeature> BottomIndicatorsStatusBarItems 
        { 
            get => bottomIndicatorsStatusBarItems;
            // Unlike the SetProperty setters, this raises PropertyChanged on every assignment,
            // even when the same list is assigned again.
            set 
            { 
                bottomIndicatorsStatusBarItems = value;
                RaisePropertyChanged( nameof(BottomIndicatorsStatusBarItems) );
            }
        }

        IList<EModelFeature> topIndicatorsStatusBarItems;
        public IList<EModelFeature> TopIndicatorsStatusBarItems 
        {
            get => topIndicatorsStatusBarItems;
            set
            {
                topIndicatorsStatusBarItems = value;
                RaisePropertyChanged( nameof(TopIndicatorsStatusBarItems) );
            }
        }

        /// <summary>
        /// The status-bar command flips this after each toggle; the left and right menu commands
        /// only ever set it back to false.
        /// </summary>
        bool _IsMove = false;
        public bool IsMove
        {
            get => _IsMove;
            set => SetProperty(ref _IsMove, value);
        }

        private bool _isOpenedTrunk;
        public bool IsOpenedTrunk
        {
            get => _isOpenedTrunk;
            set => SetProperty(ref _isOpenedTrunk, value);
        }

        private bool _isOpenedHood;
        public bool IsOpenedHood
        {
            get => _isOpenedHood;
            set => SetProperty(ref _isOpenedHood, value);
        }

        /// <summary>
        /// Null when the system manager has no engine temperature reading.
        /// </summary>
        private double? _engineTempValue;
        public double? EngineTempValue
        {
            get => _engineTempValue;
            set => SetProperty(ref _engineTempValue, value);
        }

        private double? _salonTempValue;
        public double? SalonTempValue
        {
            get => _salonTempValue;
            set => SetProperty(ref _salonTempValue, value);
        }

        private double? _CarBatteryValue;
        public double? CarBatteryValue
        {
            get => _CarBatteryValue;
            set => SetProperty(ref _CarBatteryValue, value);
        }

        private FuelValueModel _FuelLevelValue;
        public FuelValueModel FuelLevelValue
        {
            get => _FuelLevelValue;
            set => SetProperty(ref _FuelLevelValue, value);
        }

        private string _carName;
        public string CarName
        {
            get => _carName;
            set => SetProperty(ref _carName, value);
        }

        private string _currency;
        public string Currency
        {
            get => _currency;
            set => SetProperty(ref _currency, value);
        }

        private double _balance;
        public double Balance
        {
            get => _balance;
            set => SetProperty(ref _balance, value);
        }

        private string _modelName;
        public string ModelName
        {
            get => _modelName;
            set => SetProperty(ref _modelName, value);
        }

        /// <summary>
        /// Updated from LastCarPingDateTime. Whether the view shows it is decided by
        /// IsLastUpdateSystemDataVisible, which is set once from the model features.
        /// </summary>
        private DateTime _timeLastUpdateSystemData;
        public DateTime TimeLastUpdateSystemData
        {
            get => _timeLastUpdateSystemData;
            set => SetProperty(ref _timeLastUpdateSystemData, value);
        }

        private bool _isLastUpdateSystemDataVisible;
        public bool IsLastUpdateSystemDataVisible
        {
            get => _isLastUpdateSystemDataVisible;
            set => SetProperty(ref _isLastUpdateSystemDataVisible, value);
        }

        /// <summary>
        /// Mirrors IgnitionState for display only; the Force check in OnCommandsButtonsCommand
        /// reads the system manager directly.
        /// </summary>
        private bool _ignitionState;
        public bool IgnitionState
        {
            get => _ignitionState;
            set => SetProperty(ref _ignitionState, value);
        }

        /// <summary>
        /// Like the other ECarExecuteCommand state properties, this holds the command that toggles
        /// the current state. Example: while preheating is on, it holds EnginePreheatingOff.
        /// </summary>
        private ECarExecuteCommand _PreheatingState;
        public ECarExecuteCommand PreheatingState
        {
            get => _PreheatingState;
            set => SetProperty(ref _PreheatingState, value);
        }

        private ECarExecuteCommand _AdditionalChannel_1_State;
        public ECarExecuteCommand AdditionalChannel_1_State
        {
            get => _AdditionalChannel_1_State;
            set => SetProperty(ref _AdditionalChannel_1_State, value);
        }

        private ECarExecuteCommand _AdditionalChannel_2_State;
        public ECarExecuteCommand AdditionalChannel_2_State
        {
            get => _AdditionalChannel_2_State;
            set => SetProperty(ref _AdditionalChannel_2_State, value);
        }

        private ECarExecuteCommand _AdditionalChannel_3_State;
        public ECarExecuteCommand AdditionalChannel_3_State
        {
            get => _AdditionalChannel_3_State;
            set => SetProperty(ref _AdditionalChannel_3_State, value);
        }

        private ECarExecuteCommand _AHJState;
        public ECarExecuteCommand AHJState
        {
            get => _AHJState;
            set => SetProperty(ref _AHJState, value);
        }

        /// <summary>
        /// Set from AlarmOn in its handler: AlarmOff while the alarm is on, AlarmOn otherwise.
        /// </summary>
        private ECarExecuteCommand _AlarmState;
        public ECarExecuteCommand AlarmState
        {
            get => _AlarmState;
            set => SetProperty(ref _AlarmState, value);
        }

        private ECarExecuteCommand _ServiceModeState;
        public ECarExecuteCommand ServiceModeState
        {
            get => _ServiceModeState;
            set => SetProperty(ref _ServiceModeState, value);
        }

        /// <summary>
        /// Only one panel is open at a time. Each Open*Async command closes its own panel when it
        /// is already open, or otherwise switches to its own panel.
        /// </summary>
        private EMainViewState _MainViewState;
        public EMainViewState MainViewState
        {
            get => _MainViewState;
            set => SetProperty(ref _MainViewState, value);
        }

        /// <summary>
        /// True only when StateEngine is Started; Starting and Stopped both give false.
        /// </summary>
        private bool _IsEngineTurnOn;
        public bool IsEngineTurnOn
        {
            get => _IsEngineTurnOn;
            set => SetProperty(ref _IsEngineTurnOn, value);
        }

        private bool _isBatteryDischarged;
        public bool IsBatteryDischarged
        {
            get => _isBatteryDischarged;
            set => SetProperty(ref _isBatteryDischarged, value);
        }

        private bool _IsHeadlightTurnedOn;
        public bool IsHeadlightTurnedOn
        {
            get => _IsHeadlightTurnedOn;
            set => SetProperty(ref _IsHeadlightTurnedOn, value);
        }

        private bool _isDriverDoorOpened;
        public bool IsDriverDoorOpened
        {
            get => _isDriverDoorOpened;
            set => SetProperty(ref _isDriverDoorOpened, value);
        }

        private bool _isPassengerDoorOpened;
        public bool IsPassengerDoorOpened
        {
            get => _isPassengerDoorOpened;
            set => SetProperty(ref _isPassengerDoorOpened, value);
        }

        /// <summary>
        /// True only for EForceState.Forced; Unforced and UnforcedWithCancel both give false.
        /// </summary>
        private bool _IsSecurityOn;
        public bool IsSecurityOn
        {
            get => _IsSecurityOn;
            set => SetProperty(ref _IsSecurityOn, value);
        }

        private bool _isEngineBlocked;
        public bool IsEngineBlocked
        {
            get => _isEngineBlocked;
            set => SetProperty(ref _isEngineBlocked, value);
        }

        /// <summary>
        /// The three MainButton*State properties hold the command each button sends. They are
        /// written only by UpdateMainButtonState.
        /// </summary>
        private ECarExecuteCommand _MainCenterButtonState;
        public ECarExecuteCommand MainButtonCenterState
        {
            get => _MainCenterButtonState;
            set => SetProperty(ref _MainCenterButtonState, value);
        }

        private ECarExecuteCommand _MainLeftButtonState;
        public ECarExecuteCommand MainButtonLeftState
        {
            get => _MainLeftButtonState;
            set => SetProperty(ref _MainLeftButtonState, value);
        }

        private ECarExecuteCommand _MainRightButtonState;
        public ECarExecuteCommand MainButtonRightState
        {
            get => _MainRightButtonState;
            set => SetProperty(ref _MainRightButtonState, value);
        }

        /// <summary>
        /// Display level from GSM_GIGNAL_LEVELS, or null when the raw level is null.
        /// </summary>
        private byte? _visibleGsmSignalLevel;
        public byte? VisibleGsmSignalLevel
        {
            get => _visibleGsmSignalLevel;
            set => SetProperty(ref _visibleGsmSignalLevel, value);
        }

        private byte? _visibleGpsSignalLevel;
        public byte? VisibleGpsSignalLevel
        {
            get => _visibleGpsSignalLevel;
            set => SetProperty(ref _visibleGpsSignalLevel, value);
        }

        /// <summary>
        /// Built by UpdateAdditionalChannels from an on or off label plus the cached channel name,
        /// and copied into the matching left-menu item's title.
        /// </summary>
        private string _additionalChannel_1_Name;
        public string AdditionalChannel_1_Name
        {
            get => _additionalChannel_1_Name;
            set => SetProperty(ref _additionalChannel_1_Name, value);
        }

        private string _additionalChannel_2_Name;
        public string AdditionalChannel_2_Name
        {
            get => _additionalChannel_2_Name;
            set => SetProperty(ref _additionalChannel_2_Name, value);
        }

        private string _additionalChannel_3_Name;
        public string AdditionalChannel_3_Name
        {
            get => _additionalChannel_3_Name;
            set => SetProperty(ref _additionalChannel_3_Name, value);
        }

        private ICommand _OpenStatusBarCommand;
        /// <summary>
        /// Each command is created on first access and reused after that.
        /// </summary>
        public ICommand OpenStatusBarCommand => _OpenStatusBarCommand ??= SingleExecutionCommand.FromAsyncFunc(OpenStatusBarAsync);

        private ICommand _OpenLeftMenuCommand;
        public ICommand OpenLeftMenuCommand => _OpenLeftMenuCommand ??= SingleExecutionCommand.FromAsyncFunc(OpenLeftMenuAsync);

        private ICommand _OpenRightMenuCommand;
        public ICommand OpenRightMenuCommand => _OpenRightMenuCommand ??= SingleExecutionCommand.FromAsyncFunc(OpenRightMenuAsync);

        private ICommand _MainButtonsCommand;
        /// <summary>
        /// Plain Command whose parameter must be an ECarExecuteCommand; OnCommandsButtonsCommand
        /// casts it directly.
        /// </summary>
        public ICommand MainButtonsCommand => _MainButtonsCommand ??= new Command(OnCommandsButtonsCommand);

        private ICommand _rightPanelCommand;
        /// <summary>
        /// InitRightCommand passes this property to every right-menu item, which creates the
        /// command at that point.
        /// </summary>
        public ICommand RightPanelCommand => _rightPanelCommand ??= SingleExecutionCommand.FromAsyncFunc(OnRightPanelCommandAsync);

        #endregion

        #region -- Private properties

        /// <summary>
        /// Example: a GPS value of 9 matches the 8..11 row and gives 3. First would throw if no row
        /// matched, but both tables span 0..ushort.MaxValue, so any non-null ushort finds a row.
        /// </summary>
        private byte? ChooseVisibleSignalLevel(ushort? signalLevel, SignalLevelData[] signalLevelsTable) =>
        signalLevel == null ? default(byte?) : signalLevelsTable.First(x => x.Begin <= signalLevel && signalLevel <= x.End).Value;

        /// <summary>
        /// Rebuilds all three button commands from the current system state. Later steps override
        /// earlier ones, so the order of the blocks sets the priority. If StateForce has a value
        /// not in the switch, the center button keeps its previous command.
        /// </summary>
        private void UpdateMainButtonState()
        {
            // Default for the right button; only service mode below replaces it.
            MainButtonRightState = ECarExecuteCommand.OpenTrunk;

            // Base left command toggles the central lock: CloseCentralLock when the lock is open,
            // OpenCentralLock when it is closed.
            MainButtonLeftState = _systemManager.GetProperty<bool>(nameof(_systemManager.CentralLockOpened))
            ? ECarExecuteCommand.CloseCentralLock : ECarExecuteCommand.OpenCentralLock;

            // Each force state maps to the command that leaves it. Example: Forced gives Unforce,
            // and UnforcedWithCancel gives CancelReforce.
            var state = _systemManager.GetProperty<EForceState>(nameof(_systemManager.StateForce));
            switch (state)
            {
                case EForceState.Forced:
                    MainButtonCenterState = ECarExecuteCommand.Unforce;
                    break;
                case EForceState.Unforced:
                    MainButtonCenterState = ECarExecuteCommand.Force;
                    break;
                case EForceState.UnforcedWithCancel:
                    MainButtonCenterState = ECarExecuteCommand.CancelReforce;
                    break;
            }

            // While forced, the left button becomes an alarm toggle or an engine control,
            // depending on whether the model has the IsEngineTurnedOn feature.
            if (state == EForceState.Forced)
            {
                if (!_systemModelSwitchService.GetIsModelFeature(_modelSystem, EModelFeature.IsEngineTurnedOn))
                {
                    MainButtonLeftState = _systemManager.GetProperty<bool>(nameof(_systemManager.AlarmOn))
                    ? ECarExecuteCommand.AlarmOff : ECarExecuteCommand.AlarmOn;
                }
                else
                {
                    // Stopped gives StartEngine, Starting gives CancelStartEngine, and Started
                    // gives StopEngine. Any other engine state leaves the left command as the
                    // alarm toggle or lock toggle set earlier.
                    var engineState = _systemManager.GetProperty<EEngineState>(nameof(_systemManager.StateEngine));
                    switch(engineState)
                    {
                        case EEngineState.Stopped:
                        MainButtonLeftState = ECarExecuteCommand.StartEngine;
                        break;
                        case EEngineState.Starting:
                        MainButtonLeftState = ECarExecuteCommand.CancelStartEngine;
                        break;
                        case EEngineState.Started:
                        MainButtonLeftState = ECarExecuteCommand.StopEngine;
                        break;
                    }
                }
            }

            // Service mode replaces all three buttons: center turns service mode off, and left and
            // right become the lock pair. The left command can still be overridden by the checks
            // below.
            if (_systemManager.GetProperty<bool>(nameof(_systemManager.ServiceModeOn)))
            {
                MainButtonCenterState = ECarExecuteCommand.ServiceModeOff;
                MainButtonLeftState = ECarExecuteCommand.CloseCentralLock;
                MainButtonRightState = ECarExecuteCommand.OpenCentralLock;
            }

            // Final left-button priority: alarm on, then engine blocked, then ignition support
            // mode with the engine running. Example: forced, engine Started and alarm on ends with
            // AlarmOff, even though the engine switch set StopEngine first.
            if (_systemManager.GetProperty<bool>(nameof(_systemManager.AlarmOn)))
            {
                MainButtonLeftState = ECarExecuteCommand.AlarmOff;
            }
            else if (_systemManager.GetProperty<bool>(nameof(_systemManager.EngineBlocked)))
            {
                MainButtonLeftState = ECarExecuteCommand.UnblockEngine;
            }
            else if (_systemManager.GetProperty<bool>(nameof(_systemManager.IgnitionSupportMode))
                && _systemManager.GetProperty<EEngineState>(nameof(_systemManager.StateEngine)) == EEngineState.Started)
            {
                MainButtonLeftState = ECarExecuteCommand.StopEngine;
            }
        }

        /// <summary>
        /// Flips a left-menu item to the command that toggles the current state. The state is read
        /// from the system manager by key, not passed in. Example: when AlarmOn is true, the item
        /// whose IdObj is AlarmOn becomes AlarmOff. Calling it again with the same state finds no
        /// matching item and changes nothing, and a feature removed from the menu is skipped.
        /// </summary>
        void PropertyState(ECarExecuteCommand onState, ECarExecuteCommand offState, string key)
        {
            bool state = _systemManager.GetProperty<bool>(key);
            MenuSourceItem item = null;

            // The cast assumes every left item's IdObj holds an ECarExecuteCommand, which
            // InitLeftCommand ensures.
            if (state)
                item = LeftMenuItems.FirstOrDefault(x => (ECarExecuteCommand)x.IdObj == onState);
            else
                item = LeftMenuItems.FirstOrDefault(x => (ECarExecuteCommand)x.IdObj == offState);

            if (item != null)
            {
                if (state)
                    item.IdObj = offState;
                else
                    item.IdObj = onState;
            }
        }
        #endregion

        #region -- Private helpers --
        /// <summary>
        /// Registers one handler per system manager property. Several handlers end in
        /// UpdateMainButtonState so the buttons follow every input that the method reads.
        /// </summary>
        private void Subscribe()
        {
            _systemManager.WeakSubscribeToExtProperty<string>(nameof(_systemManager.Currency), prop => Currency = prop);
            _systemManager.WeakSubscribeToExtProperty<AdditionalChannelNames>(nameof(_systemManager.AdditionalChannelNames), prop =>
            {
                // A null value is ignored, so the cached names and the titles keep their previous
                // text.
                if (prop != null)
                {
                    _addCh1Name = prop.FirstAdditionalChannel;
                    _addCh2Name = prop.SecondAdditionalChannel;
                    _addCh3Name = prop.ThirdAdditionalChannel;

                    UpdateAdditionalChannels();
                }
            });
            _systemManager.WeakSubscribeToExtProperty<string>(nameof(_systemManager.ModelName), prop => ModelName = prop);
            _systemManager.WeakSubscribeToExtProperty<DateTime>(nameof(_systemManager.LastCarPingDateTime), prop => TimeLastUpdateSystemData = prop);
            _systemManager.WeakSubscribeToExtProperty<double>(nameof(_systemManager.Balance), prop => Balance = prop);
            // Raw levels go through the tables above; a null level clears the visible level to
            // null.
            _systemManager.WeakSubscribeToExtProperty<ushort?>(nameof(_systemManager.GsmSignalLevel), prop =>
                                                                        VisibleGsmSignalLevel = ChooseVisibleSignalLevel(prop, GSM_GIGNAL_LEVELS));
            _systemManager.WeakSubscribeToExtProperty<ushort?>(nameof(_systemManager.GpsSignalLevel), prop =>
                                                                        VisibleGpsSignalLevel = ChooseVisibleSignalLevel(prop, GPS_GIGNAL_LEVELS));
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.EnginePreheating), prop =>
            {
                // PropertyState runs before PreheatingState is set, but both depend only on the
                // current EnginePreheating value, so their results agree.
                PropertyState(ECarExecuteCommand.EnginePreheatingOn, ECarExecuteCommand.EnginePreheatingOff, nameof(_systemManager.EnginePreheating));
                PreheatingState = prop ? ECarExecuteCommand.EnginePreheatingOff : ECarExecuteCommand.EnginePreheatingOn;
            });
            _systemManager.WeakSubscribeToExtProperty<double?>(nameof(_systemManager.EngineTemperature), prop => EngineTempValue = prop);
            _systemManager.WeakSubscribeToExtProperty<double?>(nameof(_systemManager.SalonTemperature), prop => SalonTempValue = prop);
            _systemManager.WeakSubscribeToExtProperty<FuelValueModel>(nameof(_systemManager.FuelLevel), prop => FuelLevelValue = prop);
            _systemManager.WeakSubscribeToExtProperty<double?>(nameof(_systemManager.CarVoltage), prop => CarBatteryValue = prop);
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.IsHoodOpen), prop => IsOpenedHood = prop);
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.IsTrunkOpen), prop => IsOpenedTrunk = prop);
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.AlarmOn), prop => 
            {
                // The headlight indicator is on while either the headlight or the alarm is on. The
                // IsHeadlightTurnedOn handler below computes the same OR, so a change to either
                // input refreshes it.
                IsHeadlightTurnedOn = _systemManager.GetProperty<bool>(nameof(_systemManager.IsHeadlightTurnedOn)) || prop;
                PropertyState(ECarExecuteCommand.AlarmOn, ECarExecuteCommand.AlarmOff, nameof(_systemManager.AlarmOn));
                AlarmState = prop ? ECarExecuteCommand.AlarmOff : ECarExecuteCommand.AlarmOn;
                UpdateMainButtonState();
            });
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.AHJOn), prop =>
            {
                PropertyState(ECarExecuteCommand.AHJOn, ECarExecuteCommand.AHJOff, nameof(_systemManager.AHJOn));
                AHJState = prop ? ECarExecuteCommand.AHJOff : ECarExecuteCommand.AHJOn;
            });
            // Engine blocking feeds both the left menu toggle and the left-button priority in
            // UpdateMainButtonState.
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.EngineBlocked), prop =>
            {
                IsEngineBlocked = prop;
                PropertyState(ECarExecuteCommand.BlockEngine, ECarExecuteCommand.UnblockEngine, nameof(_systemManager.EngineBlocked));
                UpdateMainButtonState();
            });
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.IgnitionState), prop => IgnitionState = prop);
            // Engine state changes can move the left button between start, cancel and stop.
            _systemManager.WeakSubscribeToExtProperty<EEngineState>(nameof(_systemManager.StateEngine), prop => 
            {
                IsEngineTurnOn = prop == EEngineState.Started;
                UpdateMainButtonState();
            });
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.IsHeadlightTurnedOn), prop => IsHeadlightTurnedOn = 
                                                                                        prop || _systemManager.GetProperty<bool>(nameof(_systemManager.AlarmOn)));
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.IsDriverDoorOpened), prop => IsDriverDoorOpened = prop);
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.IsPassengerDoorOpened), prop => IsPassengerDoorOpened = prop);

            // Each channel handler flips its menu item, sets its state, and rebuilds all three
            // channel titles from the current on flags.
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.AdditionalChannel_1_On), prop =>
            {
                PropertyState(ECarExecuteCommand.AdditionalChannel_1_On, ECarExecuteCommand.AdditionalChannel_1_Off, nameof(_systemManager.AdditionalChannel_1_On));
                AdditionalChannel_1_State = prop ? ECarExecuteCommand.AdditionalChannel_1_Off : ECarExecuteCommand.AdditionalChannel_1_On;
                UpdateAdditionalChannels();
            });
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.AdditionalChannel_2_On), prop =>
            {
                PropertyState(ECarExecuteCommand.AdditionalChannel_2_On, ECarExecuteCommand.AdditionalChannel_2_Off, nameof(_systemManager.AdditionalChannel_2_On));
                AdditionalChannel_2_State = prop ? ECarExecuteCommand.AdditionalChannel_2_Off : ECarExecuteCommand.AdditionalChannel_2_On;
                UpdateAdditionalChannels();
            });
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.AdditionalChannel_3_On), prop =>
            {
                PropertyState(ECarExecuteCommand.AdditionalChannel_3_On, ECarExecuteCommand.AdditionalChannel_3_Off, nameof(_systemManager.AdditionalChannel_3_On));
                AdditionalChannel_3_State = prop ? ECarExecuteCommand.AdditionalChannel_3_Off : ECarExecuteCommand.AdditionalChannel_3_On;
                UpdateAdditionalChannels();
            });
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.ServiceModeOn), prop => 
            {
                PropertyState(ECarExecuteCommand.ServiceModeOn, ECarExecuteCommand.ServiceModeOff, nameof(_systemManager.ServiceModeOn));
                ServiceModeState = prop ? ECarExecuteCommand.ServiceModeOff : ECarExecuteCommand.ServiceModeOn;
                UpdateMainButtonState();
            });
            // Force state changes both the security indicator and the center and left buttons.
            _systemManager.WeakSubscribeToExtProperty<EForceState>(nameof(_systemManager.StateForce), prop => 
            {
                IsSecurityOn = prop == EForceState.Forced;
                UpdateMainButtonState();
            });
            // These two handlers ignore the value and only recompute the buttons, because
            // UpdateMainButtonState reads both properties itself.
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.CentralLockOpened), prop => UpdateMainButtonState());
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.IgnitionSupportMode), prop => UpdateMainButtonState());
            _systemManager.WeakSubscribeToExtProperty<StartEngineErrorCode>(nameof(_systemManager.StartEngineErrorCode), prop =>
            {
                // A null error code shows no toast.
                if (prop == null)
                    return;

                // Used when the code matches none of the cases below.
                var result = Strings.General.UnknownMessage;

                switch (prop.Val)
                {
                    case AppConstants.EngineStartFailCodes.SYSTEM_IS_NOT_FORCED:
                        result = Strings.General.SystemIsNotForcedMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.SERVICE_MODE_IS_ON:
                        result = Strings.General.ServiceModeIsOnMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.NO_RESERVATION:
                        result = Strings.General.NoReservationMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.DRIVER_DOOR_IS_OPEN:
                        result = Strings.General.DriverDoorIsOpenMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.DOORS_ARE_OPEN:
                        result = Strings.General.DoorsAreOpenMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.HOOD_IS_OPEN:
                        result = Strings.General.HoodIsOpenMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.TRUNK_IS_OPEN:
                        result = Strings.General.TrunkIsOpenMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.ENGINE_BLOKED:
                        result = Strings.General.EngineBlokedMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.ENGINE_HAS_ALLREADY_WORKED:
                        result = Strings.General.EngineHasAllreadyWorkedMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.PARKING_OFF:
                        result = Strings.General.ParkingOffMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.CHANEL_PROBLEMS:
                        result = Strings.General.ChanelProblemsMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.PARKING_RESET:
                        result = Strings.General.ParkingResetMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.IGNITION_LOST:
                        result = Strings.General.IgnitionLostMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.NO_OIL_PRESSURE:
                        result = Strings.General.NoOilPressureMessage;
                        break;
                    case AppConstants.EngineStartFailCodes.VIOLATED_SECURITY_PERIMETER:
                        result = Strings.General.ViolatedSecurityPerimeterMessage;
                        break;
                }

                // The chosen message is inserted into the EngineStartFailTitle format string and
                // shown as a toast.
                _userDialogsService.Toast(string.Format(Strings.General.EngineStartFailTitle, result));
            });
        }

        /// <summary>
        /// Title prefix is the Off label when a channel is on and the On label when it is off,
        /// matching the command the item will send. If no name has arrived yet, the cached name is
        /// null and the title ends with a trailing space.
        /// </summary>
        void UpdateAdditionalChannels()
        {
            AdditionalChannel_1_Name = _systemManager.GetProperty<bool>(nameof(_systemManager.AdditionalChannel_1_On))
                                    ? Strings.General.SideMenuAdditionalChannelOff : Strings.General.SideMenuAdditionalChannelOn;

            AdditionalChannel_2_Name = _systemManager.GetProperty<bool>(nameof(_systemManager.AdditionalChannel_2_On))
                                    ? Strings.General.SideMenuAdditionalChannelOff : Strings.General.SideMenuAdditionalChannelOn;

            AdditionalChannel_3_Name = _systemManager.GetProperty<bool>(nameof(_systemManager.AdditionalChannel_3_On))
                                    ? Strings.General.SideMenuAdditionalChannelOff : Strings.General.SideMenuAdditionalChannelOn;

            // Example: channel 2 is off and its cached name is N; the title becomes the
            // SideMenuAdditionalChannelOn text, a space, then N.
            AdditionalChannel_1_Name = AdditionalChannel_1_Name + " " + _addCh1Name;
            AdditionalChannel_2_Name = AdditionalChannel_2_Name + " " + _addCh2Name;
            AdditionalChannel_3_Name = AdditionalChannel_3_Name + " " + _addCh3Name;

            // The channel items are found by feature: the model may filter out any item in InitLeftCommand.
            foreach (var item in LeftMenuItems)
            {
                if (item.Feature == EModelFeature.AdditionalChannel_1_State)
                    item.CustomTitle = AdditionalChannel_1_Name;
                else if (item.Feature == EModelFeature.AdditionalChannel_2_State)
                    item.CustomTitle = AdditionalChannel_2_Name;
                else if (item.Feature == EModelFeature.AdditionalChannel_3_State)
                    item.CustomTitle = AdditionalChannel_3_Name;
            }
        }

        private void InitRightCommand()
        {
            // Right items carry an EMenuItems value and all share RightPanelCommand. Unlike the
            // left menu, this list is not filtered by model feature.
            RightMenuItems = new ObservableCollection<MenuSourceItem>
            {
                new MenuSourceItem(EModelFeature.Phones, EMenuItems.Phones, RightPanelCommand, false),
                new MenuSourceItem(EModelFeature.Sensors, EMenuItems.Sensors, RightPanelCommand, false),
                new MenuSourceItem(EModelFeature.AppSettings, EMenuItems.AppSettings, RightPanelCommand, false),
                new MenuSourceItem(EModelFeature.ContactUs, EMenuItems.ContactUs, RightPanelCommand, false),
                new MenuSourceItem(EModelFeature.Logout, EMenuItems.Logout, RightPanelCommand, false)
            };
        }

        private void InitLeftCommand()
        {
            // Each item starts with its On command. PropertyState later swaps IdObj as states
            // change, and OpenTrunk is never swapped. Each item gets its own Command, but all of
            // them route to OnCommandsButtonsCommand.
            var menu = new List<MenuSourceItem>
            {
                new MenuSourceItem(EModelFeature.OpenTrunk,
                    ECarExecuteCommand.OpenTrunk,
                    new Command(OnCommandsButtonsCommand), true) ,
                new MenuSourceItem(EModelFeature.AdditionalChannel_1_State,
                    ECarExecuteCommand.AdditionalChannel_1_On,
                    new Command(OnCommandsButtonsCommand), true),
                new MenuSourceItem(EModelFeature.AdditionalChannel_2_State,
                    ECarExecuteCommand.AdditionalChannel_2_On,
                    new Command(OnCommandsButtonsCommand), true) ,
                new MenuSourceItem(EModelFeature.AdditionalChannel_3_State,
                    ECarExecuteCommand.AdditionalChannel_3_On,
                    new Command(OnCommandsButtonsCommand), true) ,
                new MenuSourceItem(EModelFeature.AHJState,
                    ECarExecuteCommand.AHJOn,
                    new Command(OnCommandsButtonsCommand), true) ,
                new MenuSourceItem(EModelFeature.AlarmState,
                    ECarExecuteCommand.AlarmOn,
                    new Command(OnCommandsButtonsCommand), true) ,
                new MenuSourceItem(EModelFeature.BlockEngine,
                    ECarExecuteCommand.BlockEngine,
                    new Command(OnCommandsButtonsCommand), true) ,
                new MenuSourceItem(EModelFeature.ServiceModeState,
                    ECarExecuteCommand.ServiceModeOn,
                    new Command(OnCommandsButtonsCommand), true) ,
                new MenuSourceItem(EModelFeature.PreheatingState,
                    ECarExecuteCommand.EnginePreheatingOn,
                    new Command(OnCommandsButtonsCommand), true)
            };

            // Keeps only the items whose feature the model supports, in list order. PropertyState
            // and UpdateAdditionalChannels quietly skip any item left out here.
            var viewState = new List<MenuSourceItem>();
            for (int i = 0; i < menu.Count; i++)
            {
                if (_systemModelSwitchService.GetIsModelFeature(_modelSystem, menu[i].Feature))
                    viewState.Add(menu[i]);
            }

            LeftMenuItems = new ObservableCollection<MenuSourceItem>(viewState);
        }

        void InitTopIndicatorsStatusBar()
        {
            // Candidate top-bar indicators, in display order; unsupported ones are dropped below.
            var menu = new List<EModelFeature>
            {
                EModelFeature.GSM,
                EModelFeature.GPS,
                EModelFeature.EngineTemperature,
                EModelFeature.CarBattery,
                EModelFeature.PassengerCompartmentTemperature,
                EModelFeature.FuelLevel,
            };

            var viewState = new List<EModelFeature>();
            for (int i = 0; i < menu.Count; i++)
            {
                if (_systemModelSwitchService.GetIsModelFeature(_modelSystem, menu[i]))
                    viewState.Add(menu[i]);
            }

            // Assigned once through the property setter, which raises PropertyChanged for the
            // view.
            TopIndicatorsStatusBarItems = viewState;
        }

        void InitBottomIndicatorsStatusBar()
        {
            // Candidate bottom-bar indicators, in display order; unsupported ones are dropped
            // below.
            var menu = new List<EModelFeature>
            {
                EModelFeature.EngineState,
                EModelFeature.PreheatingState,
                EModelFeature.AdditionalChannel_1_State,
                EModelFeature.AdditionalChannel_2_State,
                EModelFeature.AdditionalChannel_3_State,
                EModelFeature.AHJState,
                EModelFeature.AlarmState,
                EModelFeature.ServiceModeState
            };

            var viewState = new List<EModelFeature>();
            for (int i = 0; i < menu.Count; i++)
            {
                if (_systemModelSwitchService.GetIsModelFeature(_modelSystem, menu[i]))
                    viewState.Add(menu[i]);
            }

            BottomIndicatorsStatusBarItems = viewState;
        }

        /// <summary>
        /// Logout returns the executor's task directly. Every other item publishes a root
        /// navigation request and returns a task that completes only when
        /// RootNavigationCompletedEvent arrives.
        /// </summary>
        Task OnRightPanelCommandAsync(object item)
        {
            // The parameter must be an EMenuItems value, as set by InitRightCommand.
            var menuItem = (EMenuItems)item;
            if (menuItem == EMenuItems.Logout)
            {
                return _logoutExecutor.PerformLogoutAsync(_navigationService, true);
            }

            // Created before the switch, so even an unrecognized item replaces the pending source
            // before the exception is thrown.
            _rightPanelCommandTcs = new TaskCompletionSource<int>();

            string pageName = null;

            switch (menuItem)
            {
                case EMenuItems.Phones:
                    pageName = "PhonesView";
                    break;
                case EMenuItems.Sensors:
                    pageName = "SensorsView";
                    break;
                case EMenuItems.AppSettings:
                    pageName = "AppSettingsView";
                    break;
                case EMenuItems.ContactUs:
                    pageName = "ContactUsView";
                    break;
                // Any EMenuItems value without a page here throws instead of navigating.
                default:
                    throw new Exception("Unrecognized page!");
            }

            // Published before the task is returned; the completion handler may complete it first,
            // and the caller then receives an already completed task.
            _eventAggregator.GetEvent<RootNavigationNeededEvent>().Publish(pageName);

            return _rightPanelCommandTcs.Task;
        }

        /// <summary>
        /// Completes whichever source is current; the TrySetResult call below makes repeated or
        /// late completion events harmless.
        /// </summary>
        private void OnRootNavigationCompletedEvent()
        {
            // No source exists until the first non-logout right-panel command runs.
            if (_rightPanelCommandTcs == null)
                return;

            _rightPanelCommandTcs.TrySetResult(0);
        }

        /// <summary>
        /// async void because it is a Command callback; the argument must be an ECarExecuteCommand.
        /// </summary>
        private async void OnCommandsButtonsCommand(object arg)
        {
            var command = (ECarExecuteCommand)arg;

            if(command == ECarExecuteCommand.Force)
            {
                // Force is refused with a toast while ignition is on, unless ignition support mode
                // is active; nothing is sent in that case.
                if (_systemManager.GetProperty<bool>(nameof(_systemManager.IgnitionState)) && !_systemManager.GetProperty<bool>(nameof(_systemManager.IgnitionSupportMode)))
                {
                    _userDialogsService.Toast(Strings.General.UnableForceWithIgnitionMessage);
                    return;
                }
            }

            // Only OpenTrunk, StartEngine and BlockEngine set a message, and only those ask for
            // confirmation; every other command is sent straight away.
            string message = null;
            string primaryButton = null;

            switch (command)
            {
                case ECarExecuteCommand.OpenTrunk:
                    message = Strings.General.OpenTrunkConfirmation;
                    primaryButton = Strings.General.Open;
                    break;
                case ECarExecuteCommand.StartEngine:
                    message = Strings.General.StartEngineConfirmation;
                    primaryButton = Strings.General.Run;
                    break;
                case ECarExecuteCommand.BlockEngine:
                    message = Strings.General.BlockEngineConfirmation;
                    primaryButton = Strings.General.Block;
                    break;
            }

            // Cancelling the confirmation returns without sending the command.
            if (message != null && !await _userDialogsService.ConfirmAsync(message, Strings.General.OperationConfirmation, primaryButton, Strings.General.Cancel))
                return;

            // Reached after a confirmed prompt or for any command that needs no prompt.
            await _systemManager.ExecuteCommand(command);
        }

        /// <summary>
        /// Toggles the status bar open or closed, then flips IsMove after a 150 ms delay.
        /// </summary>
        async Task OpenStatusBarAsync()
        {
            if (MainViewState == EMainViewState.StateBarOpen)
                MainViewState = EMainViewState.AllMenuClosed;
            else
                MainViewState = EMainViewState.StateBarOpen;

            // The delay separates the state change from the IsMove change, so the view sees them
            // as two steps.
            await Task.Delay(150);
            IsMove = !IsMove;
        }

        /// <summary>
        /// Toggles the left menu; after the same 150 ms delay it clears IsMove if the status bar
        /// left it set.
        /// </summary>
        async Task OpenLeftMenuAsync()
        {
            if (MainViewState == EMainViewState.LeftMenuOpen)
                MainViewState = EMainViewState.AllMenuClosed;
            else
                MainViewState = EMainViewState.LeftMenuOpen;

            await Task.Delay(150);
            if (IsMove)
                IsMove = !IsMove;
        }

        /// <summary>
        /// Same as OpenLeftMenuAsync, but for the right menu state.
        /// </summary>
        async Task OpenRightMenuAsync()
        {
            if (MainViewState == EMainViewState.RightMenuOpen)
                MainViewState = EMainViewState.AllMenuClosed;
            else
                MainViewState = EMainViewState.RightMenuOpen;

            await Task.Delay(150);
            if (IsMove)
                IsMove = !IsMove;
        }
        #endregion
    }
}
