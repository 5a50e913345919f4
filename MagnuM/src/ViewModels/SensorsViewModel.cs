/*
 * Builds the sensor settings list for the connected system model, keeps it in step with the sensor
 * values the system manager publishes, and sends the edited settings back when the page is left.
 * The constructor reads the model once, builds one accordion entry per sensor slot in InitSensors,
 * and then subscribes all six sensor properties to UpdateSensorsState. Incoming updates are
 * matched to entries by sensor type, and values outside an entry's range are ignored.
 * OnNavigatedFrom walks the model's available sensor types, turns each matching entry into a
 * Sensor record and passes the list to SendSensorsAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.ProjConstants;
using MagnuM.Resources;
using Strings = MagnuM.Resources.Strings;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using Prism.Navigation;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class SensorsViewModel : BaseViewModel, INavigatedAware
    {
        private readonly INavigationService _navigationService;
        private readonly ISystemManager _systemManager;
        private readonly ISystemModelSwitchService _systemModelSwitchService;
        /// <summary>
        /// The model is captured at construction and used by both InitSensors and OnNavigatedFrom,
        /// so a later model change on the system manager is not picked up by this instance.
        /// </summary>
        private readonly EModelSystem _model;

        /// <summary>
        /// Entries in display order, with at most one per sensor type; lookups by type return the
        /// first match.
        /// </summary>
        private List<SensorDetailViewModel> _sensors;
        private ICommand _backCommand;


        /// <inheritdoc />
        public SensorsViewModel(ISystemModelSwitchService systemModelSwitchService, INavigationService navigationService,
                                ISystemManager systemManager)
        {
            // Order matters here: _model must be read before InitSensors uses it, and Subscribe
            // runs last so that any update already finds a populated Sensors list.
            _systemManager = systemManager;
            _navigationService = navigationService;
            _systemModelSwitchService = systemModelSwitchService;
            _model = _systemManager.GetProperty<EModelSystem>(nameof(_systemManager.ModelSystem));
            InitSensors();
            Subscribe();
        }


        #region -- Public properties --

        public List<SensorDetailViewModel> Sensors
        {
            get => _sensors;
            set => SetProperty(ref _sensors, value);
        }

        #endregion


        #region -- Public commands --

        public ICommand BackCommand => _backCommand ??
                                       (_backCommand =
                                           SingleExecutionCommand.FromAsyncFunc(OnBackCommand));

        #endregion


        #region INavigatedAware implementation

        public void OnNavigatedTo(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// Only the types the model lists are sent, in the model's order. An entry built for a type
        /// the model does not list, such as Hit or Additional on a model without them, is left out,
        /// and a listed type with no entry is skipped.
        /// </summary>
        public void OnNavigatedFrom(NavigationParameters parameters)
        {
            IList<Sensor> resSensors = new List<Sensor>();
            bool isGeofence = _systemModelSwitchService.GetIsModelFeature(_model, EModelFeature.GeofenceRadius) &&
                              _model.GetAvailableSensorTypes().Contains(ECarSensorType.Motion);
            foreach (var type in _model.GetAvailableSensorTypes())
            {
                // Find returns null when no entry has this type, and the default check below
                // catches that case.
                var vm = Sensors.Find(sm => sm.SensorType == type);
                if (vm != default(SensorDetailViewModel))
                    resSensors.Add(new Sensor
                    {
                        Type = type,
                        MainZoneOn = vm.MainZoneSettingsOn,
                        MainZoneValue = vm.MainZoneValue,
                        EngineTurnOnValue = vm.TurnOnEngineValue,
                        WarningZoneOn = vm.WarningZoneSettingsOn,
                        WarningZoneValue = vm.WarningZoneValue
                    });
            }

            // OnNavigatedFrom does not wait for the send, so the page can finish leaving while the
            // send is still in progress.
            _systemManager.SendSensorsAsync(resSensors);
        }

        #endregion


        #region -- Private helpers --

        /// <summary>
        /// Slots are added in a fixed order: Hit, Incline, an optional Movement or geofence Motion
        /// entry, then Dimension or Motion, and finally Additional. Percent-only models get no
        /// slider converters.
        /// </summary>
        private void InitSensors()
        {
            // isOnlyPercent decides the units and converters for the Incline entry and for the
            // optional motion slot.
            bool isOnlyPercent = _systemModelSwitchService.GetIsModelFeature(_model, EModelFeature.OnlyPercentSensors);

            Sensors = new List<SensorDetailViewModel>
            {
                new SensorDetailViewModel(0, 100, 0)
                {
                    SensorType = ECarSensorType.Hit,
                    Title = Strings.General.SensorsHit,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorSunYellow"),
                    ImageSource = "sensors_hit",
                    IsHiddenContent = true,
                    SensorUnits = ESettingsUnits.Percent,
                    SensorSettingsCount = EAccordionElementCount.Three
                }
            };

            // In degree mode the incline entry is built with the arguments 90, 1, 0 instead of 0,
            // 100, 0, and it shows degrees.
            SensorDetailViewModel inclindeVm =
                new SensorDetailViewModel(isOnlyPercent ? 0 : 90, isOnlyPercent ? 100 : 1, 0)
                {
                    SensorType = ECarSensorType.Incline,
                    Title = Strings.General.SensorsIncline,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorGreenyBlue"),
                    ImageSource = "sensors_incline",
                    IsHiddenContent = true,
                    SensorUnits = isOnlyPercent ? ESettingsUnits.Percent : ESettingsUnits.Degrees,
                    SensorSettingsCount = EAccordionElementCount.Three
                };
            // Outside percent-only mode, the slider maps through ANGLE_CALC_FUNC, and the reverse
            // mapping is built from the same function through CalcInvertValue so the two
            // directions stay consistent. The three slider positions are then reset to 0.
            if (!isOnlyPercent)
            {
                inclindeVm.SliderPositionToUnitsConverter = AppConstants.ANGLE_CALC_FUNC;
                inclindeVm.UnitsToSliderPositionConverter =
                    y => y.CalcInvertValue(AppConstants.ANGLE_CALC_FUNC);
                inclindeVm.WarningZoneSliderPosition = 0;
                inclindeVm.MainZoneSliderPosition = 0;
                inclindeVm.TurnOnEngineSliderPosition = 0;
            }

            Sensors.Add(inclindeVm);

            // Example: a model with the GeofenceRadius feature that also lists Motion gives
            // isGeofence true, so the next block adds a Motion entry in kilometers with one
            // setting instead of a Movement entry.
            bool isGeofence = _systemModelSwitchService.GetIsModelFeature(_model, EModelFeature.GeofenceRadius) &&
                              _model.GetAvailableSensorTypes().Contains(ECarSensorType.Motion);
            // When geofence applies, this entry takes the Motion type, so no second Motion entry is
            // added further down.
            if (_model.GetAvailableSensorTypes().Contains(ECarSensorType.Movement) || isGeofence)
            {
                // The arguments are 20, 0.2 and 1 for geofence and 0, 100 and 0 otherwise. The
                // cast keeps the third argument a byte in both branches.
                SensorDetailViewModel motionVm =
                    new SensorDetailViewModel(isGeofence
                                                  ? 20
                                                  : 0,
                                              isGeofence
                                                  ? 0.2
                                                  : 100, (byte)(isGeofence ? 1 : 0))
                    {
                        SensorType = isGeofence ? ECarSensorType.Motion : ECarSensorType.Movement,
                        Title = Strings.General.SensorsMotion,
                        MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorAlgaeGreen"),
                        ImageSource = "sensors_movement",
                        IsHiddenContent = true,
                        SensorUnits = isGeofence ? ESettingsUnits.Kilometers : ESettingsUnits.Percent,
                        SensorSettingsCount = isGeofence ? EAccordionElementCount.One : EAccordionElementCount.Three
                    };
                // Distance converters are attached whenever the model is not percent-only,
                // whichever type this entry received.
                if (!isOnlyPercent)
                {
                    motionVm.SliderPositionToUnitsConverter = AppConstants.DISTANSE_CALC_FUNC;
                    motionVm.UnitsToSliderPositionConverter =
                        y => y.CalcInvertValue(AppConstants.DISTANSE_CALC_FUNC);
                    motionVm.WarningZoneSliderPosition = 0;
                    motionVm.MainZoneSliderPosition = 0;
                    motionVm.TurnOnEngineSliderPosition = 0;
                }

                Sensors.Add(motionVm);
            }

            // A model with a Dimension sensor shows it in this slot; any other model gets a Motion
            // entry here unless the geofence entry already has that type.
            if (_model.GetAvailableSensorTypes().Contains(ECarSensorType.Dimension))
            {
                Sensors.Add(new SensorDetailViewModel(0, 100, 0)
                {
                    SensorType = ECarSensorType.Dimension,
                    Title = Strings.General.SensorsDimension,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorTomato"),
                    ImageSource = "sensors_motion",
                    IsHiddenContent = true,
                    SensorUnits = ESettingsUnits.Percent,
                    SensorSettingsCount = EAccordionElementCount.Three
                });
            }
            else if (!isGeofence)
            {
                Sensors.Add(new SensorDetailViewModel(0, 100, 0)
                {
                    SensorType = ECarSensorType.Motion,
                    Title = Strings.General.SensorsMovement,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorTomato"),
                    ImageSource = "sensors_motion",
                    IsHiddenContent = true,
                    SensorUnits = ESettingsUnits.Percent,
                    SensorSettingsCount = EAccordionElementCount.Three
                });
            }

            // Additional is always added, starts with its content shown, and has two settings. It
            // is sent only if the model lists that type.
            Sensors.Add(new SensorDetailViewModel(0, 100, 0)
            {
                SensorType = ECarSensorType.Additional,
                Title = Strings.General.SensorsAdditional,
                MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorWhite"),
                ImageSource = "sensors_additional",
                IsHiddenContent = false,
                SensorUnits = ESettingsUnits.Percent,
                SensorSettingsCount = EAccordionElementCount.Two
            });
        }

        private Task OnBackCommand() => _navigationService.GoBackAsync();

        /// <summary>
        /// All six sensor properties feed the same handler, which routes each update by its Type,
        /// so a property with no matching entry has no effect.
        /// </summary>
        private void Subscribe()
        {
            _systemManager.WeakSubscribeToExtProperty<Sensor>(nameof(ISystemManager.HitSensor),
                                                              UpdateSensorsState);
            _systemManager.WeakSubscribeToExtProperty<Sensor>(nameof(ISystemManager.MotionSensor),
                                                              UpdateSensorsState);
            _systemManager.WeakSubscribeToExtProperty<Sensor>(nameof(ISystemManager.InclineSensor),
                                                              UpdateSensorsState);
            _systemManager.WeakSubscribeToExtProperty<Sensor>(nameof(ISystemManager.MovementSensor),
                                                              UpdateSensorsState);
            _systemManager.WeakSubscribeToExtProperty<Sensor>(nameof(ISystemManager.DimensionSensor),
                                                              UpdateSensorsState);
            _systemManager.WeakSubscribeToExtProperty<Sensor>(nameof(ISystemManager.AdditionalSensor),
                                                              UpdateSensorsState);
        }

        /// <summary>
        /// Example: an update of type Movement on a geofence model finds no entry, because that
        /// slot holds Motion, so the method returns without changing anything. When an entry
        /// matches, the on/off flags are copied unconditionally, but each value is copied only if
        /// it lies within the entry's range; an out-of-range value leaves the previous one in
        /// place.
        /// </summary>
        private void UpdateSensorsState(Sensor sensor)
        {
            var vm = Sensors.Find(sm => sm.SensorType == sensor.Type);
            if (vm == default(SensorDetailViewModel))
                return;
            vm.MainZoneSettingsOn = sensor.MainZoneOn;
            vm.WarningZoneSettingsOn = sensor.WarningZoneOn;

            if (IsNewSensorValueInRange(vm, sensor.MainZoneValue))
                vm.MainZoneValue = sensor.MainZoneValue;
            if (IsNewSensorValueInRange(vm, sensor.EngineTurnOnValue))
                vm.TurnOnEngineValue = sensor.EngineTurnOnValue;
            if (IsNewSensorValueInRange(vm, sensor.WarningZoneValue))
                vm.WarningZoneValue = sensor.WarningZoneValue;
        }

        /// <summary>
        /// An inclusive range check that accepts bounds in either order. Example: with Minimal 90
        /// and Maximal 1, the second branch is taken, so 45 passes and 120 fails; with 0 and 100,
        /// 150 fails. Equal bounds also take the second branch and accept only that exact value.
        /// </summary>
        private bool IsNewSensorValueInRange(SensorDetailViewModel vm, double val) =>
            vm.MinimalValue < vm.MaximalValue ? vm.MinimalValue <= val && val <= vm.MaximalValue : vm.MinimalValue >= val && val >= vm.MaximalValue;

        #endregion
    }
}
