/*
 * View models behind the settings accordion sections: engine autorun and autostop, sensor zones,
 * notifications and phone numbers. Each section exposes bound values and on/off switches through
 * SetProperty, so the view updates on change. Bounds passed to the constructors cannot be changed
 * from outside afterwards. The sensor section stores its thresholds as slider positions and
 * converts them to and from display units through two replaceable functions. When a position
 * changes, it notifies both the position and the unit value.
 */
using System;
using MagnuM.Enums;

namespace MagnuM.ViewModels
{
    /// <summary>
    /// Engine section: autorun and autostop values with their switches. The min/max bounds come
    /// from the constructor and are exposed for the view.
    /// </summary>
    public class EngineDetailViewModel : BaseAccordionViewModel
    {
        private ESettingsUnits _engineUnits;
        private bool _isHiddenContent;
        private float _autorunValue;
        private float _autostopValue;
        private bool _isAutorunEnabled;
        private bool _isAutostopEnabled;

        /// <summary>
        /// Plain setter with no change notification; a binding sees only the value present when it
        /// reads it.
        /// </summary>
        public ESettingsUnits EngineUnits
        {
            get => _engineUnits;
            set => _engineUnits = value;
        }
        public bool IsHiddenContent
        {
            get => _isHiddenContent;
            set => SetProperty(ref _isHiddenContent, value);
        }
        public float MinimalAutorunValue { get; private set; }
        public float MaximalAutorunValue { get; private set; }
        public float MinimalAutostopValue { get; private set; }
        public float MaximalAutostopValue { get; private set; }
        /// <summary>
        /// No clamping to the minimal/maximal bounds happens here; any float is stored as given.
        /// </summary>
        public float AutorunValue
        {
            get => _autorunValue;
            set => SetProperty(ref _autorunValue, value);
        }
        public float AutostopValue
        {
            get => _autostopValue;
            set => SetProperty(ref _autostopValue, value);
        }
        public bool IsAutorunEnabled
        {
            get => _isAutorunEnabled;
            set => SetProperty(ref _isAutorunEnabled, value);
        }
        public bool IsAutostopEnabled
        {
            get => _isAutostopEnabled;
            set => SetProperty(ref _isAutostopEnabled, value);
        }

        public EngineDetailViewModel(float minimalAutorunValue, float maximalAutorunValue, 
            float minimalAutostopValue, float maximalAutostopValue)
        {
            MinimalAutorunValue = minimalAutorunValue;
            MaximalAutorunValue = maximalAutorunValue;
            MinimalAutostopValue = minimalAutostopValue;
            MaximalAutostopValue = maximalAutostopValue;
        }
    }
    /// <summary>
    /// Sensor section with three thresholds: main zone, warning zone and engine start. Each
    /// threshold is stored as a slider position, and the matching Value property converts it
    /// through the converter functions on every access.
    /// </summary>
    public class SensorDetailViewModel : BaseAccordionViewModel
    {
        private EAccordionElementCount _sensorSettingsCount;
        private ESettingsUnits _SensorUnits;
        private bool _isHiddenContent;
        private double _mainZoneSliderPosition;
        private double _warningZoneSliderPosition;
        private double _turnOnEngineSliderPosition;
        private bool _mainZoneSettingsOn;
        private bool _warningZoneSettingsOn;

        public SensorDetailViewModel(double minimalValue, double maximalValue, byte roundDigitsNumber = 0)
        {
            MinimalValue = minimalValue;
            MaximalValue = maximalValue;
            RoundDigitsNumber = roundDigitsNumber;
            // Identity converters by default, so position and value are equal until a caller
            // assigns other functions; for example, setting MainZoneValue to 3.5 stores slider
            // position 3.5.
            UnitsToSliderPositionConverter = (x => x);
            SliderPositionToUnitsConverter = (x => x);
        }
        /// <summary>
        /// Auto-property without change notification.
        /// </summary>
        public ECarSensorType SensorType { get; set; }
        public EAccordionElementCount SensorSettingsCount
        {
            get => _sensorSettingsCount;
            set => _sensorSettingsCount = value;
        }
        public ESettingsUnits SensorUnits
        {
            get => _SensorUnits;
            set => _SensorUnits = value;
        }
        public bool IsHiddenContent
        {
            get => _isHiddenContent;
            set => SetProperty(ref _isHiddenContent, value);
        }
        public double MinimalValue { get; private set; }
        public double MaximalValue { get; private set; }
        /// <summary>
        /// Only stored and exposed; nothing in this class rounds with it.
        /// </summary>
        public byte RoundDigitsNumber { get; private set; }

        /// <summary>
        /// converts numeric value from selected units to slider position
        /// </summary>
        public Func<double, double> UnitsToSliderPositionConverter { get; set; }

        /// <summary>
        /// converts numeric slider position to selected units value 
        /// </summary>
        public Func<double, double> SliderPositionToUnitsConverter { get; set; }

        /// <summary>
        /// Not backed by a field. The getter converts the current position on each read, and the
        /// setter converts units into a position and stores it through the position property. With
        /// converters x/2 (units to position) and x*2 (position to units), setting 10 stores
        /// position 5, raises both properties, and reads back as 10.
        /// </summary>
        public double MainZoneValue
        {
            get => SliderPositionToUnitsConverter(MainZoneSliderPosition);
            set => MainZoneSliderPosition = UnitsToSliderPositionConverter(value);
        }

        public double MainZoneSliderPosition
        {
            get => _mainZoneSliderPosition;
            // Raising MainZoneValue only on a real change keeps bindings to either form in step.
            set { if (SetProperty(ref _mainZoneSliderPosition, value)) RaisePropertyChanged(nameof(MainZoneValue)); }
        }
        /// <summary>
        /// Same position/value pairing as the main zone, for the warning zone.
        /// </summary>
        public double WarningZoneValue
        {
            get => SliderPositionToUnitsConverter(WarningZoneSliderPosition);
            set => WarningZoneSliderPosition = UnitsToSliderPositionConverter(value);
        }
        public double WarningZoneSliderPosition
        {
            get => _warningZoneSliderPosition;
            set { if (SetProperty(ref _warningZoneSliderPosition, value)) RaisePropertyChanged(nameof(WarningZoneValue)); }
        }
        /// <summary>
        /// Same pairing again, for the engine start threshold.
        /// </summary>
        public double TurnOnEngineValue
        {
            get => SliderPositionToUnitsConverter(TurnOnEngineSliderPosition);
            set => TurnOnEngineSliderPosition = UnitsToSliderPositionConverter(value);
        }
        public double TurnOnEngineSliderPosition
        {
            get => _turnOnEngineSliderPosition;
            set { if (SetProperty(ref _turnOnEngineSliderPosition, value)) RaisePropertyChanged(nameof(TurnOnEngineValue)); }
        }
        public bool MainZoneSettingsOn
        {
            get => _mainZoneSettingsOn;
            set => SetProperty(ref _mainZoneSettingsOn, value);
        }
        public bool WarningZoneSettingsOn
        {
            get => _warningZoneSettingsOn;
            set => SetProperty(ref _warningZoneSettingsOn, value);
        }
    }
    /// <summary>
    /// Notifications section: one switch per notification kind, plus the guard-off time and the
    /// critical balance thresholds. MinimalValue and MaximalValue are fixed at construction and are
    /// not applied to either threshold here.
    /// </summary>
    public class SettingsNotificationsDetailViewModel : BaseAccordionViewModel
    {
        private EAccordionElementCount _NotificationSettingsCount;
        private ESettingsUnits _notificationUnits;
        private ENotificationType _notificationType;
        private double _guardOffNotificationTimeValue;
        private double _criticalBalanceValue;
        private string _criticalBalanceCurrency;
        private bool _guardOffNotifSettingsOn;
        private bool _criticalBalanceNotifSettingsOn;
        private bool _alarmTriggeredNotifSettingsOn;
        private bool _batteryDischargedNotifSettingsOn;
        private bool _warningSensorZonesTriggeredNotifSettingsOn;
        private bool _engineStartupNotifSettingsOn;
        public SettingsNotificationsDetailViewModel(double minimalValue, double maximalValue)
        {
            MinimalValue = minimalValue;
            MaximalValue = maximalValue;
        }
        /// <summary>
        /// Count, units and type are plain fields without change notification.
        /// </summary>
        public EAccordionElementCount NotificationSettingsCount
        {
            get => _NotificationSettingsCount;
            set => _NotificationSettingsCount = value;
        }
        public ESettingsUnits NotificationUnits
        {
            get => _notificationUnits;
            set => _notificationUnits = value;
        }
        public ENotificationType NotificationType
        {
            get => _notificationType;
            set => _notificationType = value;
        }
        public double MinimalValue { get; private set; }
        public double MaximalValue { get; private set; }
        public double GuardOffNotificationTimeValue
        {
            get => _guardOffNotificationTimeValue;
            set => SetProperty(ref _guardOffNotificationTimeValue, value);
        }
        public double CriticalBalanceValue
        {
            get => _criticalBalanceValue;
            set => SetProperty(ref _criticalBalanceValue, value);
        }
        /// <summary>
        /// Currency label shown with CriticalBalanceValue; it is stored as given.
        /// </summary>
        public string CriticalBalanceCurrency
        {
            get => _criticalBalanceCurrency;
            set => SetProperty(ref _criticalBalanceCurrency, value);
        }
        public bool GuardOffNotifSettingsOn
        {
            get => _guardOffNotifSettingsOn;
            set => SetProperty(ref _guardOffNotifSettingsOn, value);
        }
        public bool CriticalBalanceNotifSettingsOn
        {
            get => _criticalBalanceNotifSettingsOn;
            set => SetProperty(ref _criticalBalanceNotifSettingsOn, value);
        }
        public bool AlarmTriggeredNotifSettingsOn
        {
            get => _alarmTriggeredNotifSettingsOn;
            set => SetProperty(ref _alarmTriggeredNotifSettingsOn, value);
        }
        public bool BatteryDischargedNotifSettingsOn
        {
            get => _batteryDischargedNotifSettingsOn;
            set => SetProperty(ref _batteryDischargedNotifSettingsOn, value);
        }
        public bool WarningSensorZonesTriggeredNotifSettingsOn
        {
            get => _warningSensorZonesTriggeredNotifSettingsOn;
            set => SetProperty(ref _warningSensorZonesTriggeredNotifSettingsOn, value);
        }
        public bool EngineStartupNotifSettingsOn
        {
            get => _engineStartupNotifSettingsOn;
            set => SetProperty(ref _engineStartupNotifSettingsOn, value);
        }
    }
    /// <summary>
    /// Phone numbers section holding up to three numbers, stored as entered, without format checks.
    /// </summary>
    public class PhonesDetailViewModel : BaseAccordionViewModel
    {
        private EAccordionElementCount _PhonesCount;
        private string _firstTelephone;
        private string _secondTelephone;
        private string _thirdTelephone;

        /// <summary>
        /// Plain setter without change notification.
        /// </summary>
        public EAccordionElementCount PhonesCount
        {
            get => _PhonesCount;
            set => _PhonesCount = value;
        }
        public string FirstTelephone
        {
            get => _firstTelephone;
            set => SetProperty(ref _firstTelephone, value);
        }
        public string SecondTelephone
        {
            get => _secondTelephone;
            set => SetProperty(ref _secondTelephone, value);
        }
        public string ThirdTelephone
        {
            get => _thirdTelephone;
            set => SetProperty(ref _thirdTelephone, value);
        }
    }
}
