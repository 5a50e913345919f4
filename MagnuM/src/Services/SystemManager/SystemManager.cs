/*
 * Wraps one connection bridge to a car alarm system, either a demo bridge or a live bridge, and
 * picks the kind each time ConnectAsync runs. The manager passes itself to the bridge and exposes
 * car state as read-only properties looked up by SP keys through the inherited GetProperty.
 * Commands, phone saving and settings uploads check that a bridge exists and then go through
 * ExecuteCommandInBridge. That method turns a failed result into a toast message and returns a
 * plain success or failure AOResult. ConnectAsync must run before any command or track call, or
 * those calls throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MagnuM.Enums;
using MagnuM.Extentions;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.Models.AutomaticEngineStart;
using MagnuM.Models.Notifications;
using MagnuM.Objects;
using MagnuM.ProjConstants;
using Strings = MagnuM.Resources.Strings;
using MagnuM.Services.SystemModelSwitch;
using MagnuM.Services.SystemSetup;
using MagnuM.Services.Tracking;
using MagnuM.Services.Vibration;
using MagnuM.ViewModels;
using TK.CustomMap;

namespace MagnuM.Services.SystemManager
{
    public class SystemManager : ExtendedObservableObject, ISystemManager
    {
        /// <summary>
        /// Toast duration in milliseconds, used only for the "operation is executing" message;
        /// every other error toast is shown with no explicit duration.
        /// </summary>
        private const int IS_EXECUTING_MESSAGE_TIME = 500;

        private readonly ISystemModelSwitchService _systemModelSwitchService;
        private readonly IUserDialogs _userDialogs;
        private readonly IVibrationService _vibrationService;
        private readonly ICarSystemsSetupsService _carSystemsSetupsService;
        private readonly IGpsTrackingService _gpsTrackingService;

        /// <summary>
        /// Starts as true, so IsDemo reports demo mode until the first ConnectAsync call sets it.
        /// </summary>
        private bool _isDemo = true;
        /// <summary>
        /// Null until the first ConnectAsync call, then replaced by a new bridge on each connect.
        /// Disconnect does not set it back to null.
        /// </summary>
        private IBridgeToSystem _bridgeToSystem;

        public SystemManager(ISystemModelSwitchService systemModelSwitchService, IUserDialogs userDialogs, 
                                IVibrationService vibrationService, ICarSystemsSetupsService carSystemsSetupsService,
                                IGpsTrackingService gpsTrackingService)
        {
            _systemModelSwitchService = systemModelSwitchService;
            _userDialogs = userDialogs;
            _vibrationService = vibrationService;
            _carSystemsSetupsService = carSystemsSetupsService;
            _gpsTrackingService = gpsTrackingService;
        }

        public bool IsDemo => _isDemo;
        /// <summary>
        /// Reports false while no bridge exists, so it can be read before connecting.
        /// </summary>
        public bool ServerConnectionWasEstablished => _bridgeToSystem?.ServerConnectionWasEstablished ?? false;
        public string CarName => _bridgeToSystem?.CarName;

        /// <summary>
        /// These getters read the shared property store by key and do not check the bridge, so they
        /// can be read before connecting or after Disconnect has cleared the store.
        /// </summary>
        public EModelSystem ModelSystem => GetProperty<EModelSystem>(SP.ModelSystem);
        public bool IsDriverDoorOpened => GetProperty<bool>(SP.IsDriverDoorOpened);
        public bool IsPassengerDoorOpened => GetProperty<bool>(SP.IsPassengerDoorOpened);
        public bool IsHeadlightTurnedOn => GetProperty<bool>(SP.IsHeadlightTurnedOn);
        public bool EngineBlocked => GetProperty<bool>(SP.EngineBlocked);
        public bool IsHoodOpen => GetProperty<bool>(SP.IsHoodOpen);
        public bool IsTrunkOpen => GetProperty<bool>(SP.IsTrunkOpen);
        public bool AlarmOn => GetProperty<bool>(SP.AlarmOn);
        public bool CentralLockOpened => GetProperty<bool>(SP.CentralLockOpened);
        public bool AHJOn => GetProperty<bool>(SP.AHJOn);
        public bool ServiceModeOn => GetProperty<bool>(SP.ServiceModeOn);
        public bool AdditionalChannel_1_On => GetProperty<bool>(SP.AdditionalChannel_1_On);
        public bool AdditionalChannel_2_On => GetProperty<bool>(SP.AdditionalChannel_2_On);
        public bool AdditionalChannel_3_On => GetProperty<bool>(SP.AdditionalChannel_3_On);
        public bool IgnitionState => GetProperty<bool>(SP.IgnitionState);
        public EEngineState StateEngine => GetProperty<EEngineState>(SP.StateEngine);
        public EForceState StateForce => GetProperty<EForceState>(SP.StateForce);
        public bool IgnitionSupportMode => GetProperty<bool>(SP.IgnitionSupportMode);
        public string ModelName => GetProperty<string>(SP.ModelName);
        public DateTime LastCarPingDateTime => GetProperty<DateTime>(SP.LastCarPingDateTime);
        public double Balance => GetProperty<double>(SP.Balance);
        public string Currency => GetProperty<string>(SP.Currency);
        public ushort? GpsSignalLevel => GetProperty<ushort?>(SP.GpsSignalLevel);
        public ushort? GsmSignalLevel => GetProperty<ushort?>(SP.GsmSignalLevel);
        public Position CarPosition => GetProperty<Position>(SP.CarPosition);
        public DateTime LastUpdateCarPosition => GetProperty<DateTime>(SP.LastUpdateCarPosition);
        public double? EngineTemperature => GetProperty<double?>(SP.EngineTemperature);
        public double? CarVoltage => GetProperty<double?>(SP.CarVoltage);
        public double? SalonTemperature => GetProperty<double?>(SP.SalonTemperature);
        public FuelValueModel FuelLevel => GetProperty<FuelValueModel>(SP.FuelLevel);
        public StartEngineErrorCode StartEngineErrorCode => GetProperty<StartEngineErrorCode>(SP.StartEngineErrorCode);
        public string PhoneNumberGSMChanelNotification => GetProperty<string>(SP.PhoneNumberGSMChanelNotification);
        public string[] PhoneNumberCustomerService => GetProperty<string[]>(SP.PhoneNumberCustomerService);
        public string[] PhoneNumberSMSNotification => GetProperty<string[]>(SP.PhoneNumberSMSNotification);
        public string[] PhoneNumberVoiceNotification => GetProperty<string[]>(SP.PhoneNumberVoiceNotification);
        public Sensor HitSensor => GetProperty<Sensor>(SP.HitSensor);
        public Sensor InclineSensor => GetProperty<Sensor>(SP.InclineSensor);
        public Sensor MovementSensor => GetProperty<Sensor>(SP.MovementSensor);
        public Sensor MotionSensor => GetProperty<Sensor>(SP.MotionSensor);
        public Sensor DimensionSensor => GetProperty<Sensor>(SP.DimensionSensor);
        public Sensor AdditionalSensor => GetProperty<Sensor>(SP.AdditionalSensor);
        public bool SavePasswords => GetProperty<bool>(SP.SavePasswords);
        public AdditionalChannelNames AdditionalChannelNames => GetProperty<AdditionalChannelNames>(SP.AdditionalChannelNames);
        public bool EnginePreheating => GetProperty<bool>(SP.EnginePreheating);
        public EAvailableSysFunction AvailableSysFunction => GetProperty<EAvailableSysFunction>(SP.AvailableSysFunction);
        public IEnumerable<HistoryModel> HistoryMessages => GetProperty<IEnumerable<HistoryModel>>(SP.HistoryMessages);
        public string PinCode => GetProperty<string>(SP.PinCode);
        /// <summary>
        /// The only car-state property with a public setter; it writes back into the same store
        /// under SP.MapRegion.
        /// </summary>
        public MapSpan MapRegion
        {
            get => GetProperty<MapSpan>(SP.MapRegion);
            set => SetProperty(SP.MapRegion, value);
        }

        /// <summary>
        /// Picks the bridge type from isDemo, seeds the bridge's state with defaults, then starts
        /// its connection. In demo mode modelSystem must be non-null, because .Value throws
        /// InvalidOperationException on an empty nullable; live mode ignores modelSystem and
        /// modelName.
        /// </summary>
        public Task<AOResult<EServerConnectionResult?>> ConnectAsync(bool isDemo, CarInfo carInfo, string pinCode,
                                                                        EModelSystem? modelSystem = null, string modelName = null)
        {
            // The flag is stored first, because the IsDemo check just below reads it.
            _isDemo = isDemo;

            if (IsDemo)
            {
                _bridgeToSystem = new BridgeToSystemDemo(this, _systemModelSwitchService, _vibrationService);
                _bridgeToSystem.SetProperty(nameof(BridgeToSystemDemo.ModelSystem), modelSystem.Value);
                _bridgeToSystem.SetProperty(nameof(BridgeToSystemDemo.ModelName), modelName);
            }
            else
            {
                _bridgeToSystem = new BridgeToSystem(this, _systemModelSwitchService, _vibrationService, _carSystemsSetupsService, _gpsTrackingService);
            }

            // Defaults are seeded on each new bridge before it connects: no start error, no map
            // region, the localized currency, a ping time of now, empty history, and one sensor
            // object for each of the six sensor types.
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.StartEngineErrorCode), null as StartEngineErrorCode);
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.MapRegion), null as MapSpan);
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.Currency), Strings.General.Currency);
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.LastCarPingDateTime), DateTime.Now);
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.HistoryMessages), Enumerable.Empty<HistoryModel>());
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.HitSensor), new Sensor { Type = ECarSensorType.Hit });
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.InclineSensor), new Sensor { Type = ECarSensorType.Incline });
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.MovementSensor), new Sensor { Type = ECarSensorType.Movement });
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.MotionSensor), new Sensor { Type = ECarSensorType.Motion });
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.DimensionSensor), new Sensor { Type = ECarSensorType.Dimension });
            _bridgeToSystem.SetProperty(nameof(BridgeToSystem.AdditionalSensor), new Sensor { Type = ECarSensorType.Additional });

            // The bridge's task is returned without awaiting it, so connection errors reach the
            // caller through that task.
            return _bridgeToSystem.ConnectAsync(carInfo, pinCode);
        }

        /// <summary>
        /// Does nothing when no connection was ever made. Model features are reset and the property
        /// store is cleared before the bridge itself disconnects. Because the bridge reference is
        /// kept, calling this a second time runs all three steps again.
        /// </summary>
        public void Disconnect()
        {
            if (_bridgeToSystem != null)
            {
                _systemModelSwitchService.ResetModelFeature();
                ClearPropertiesDictionary();
                _bridgeToSystem.Disconnect();
            }
        }

        /// <summary>
        /// Does nothing when no bridge exists yet.
        /// </summary>
        public void OnAppSleep() => _bridgeToSystem?.SleepSystem();

        public void OnAppResume()
        {
            // A SocketException while resuming is swallowed, so a dropped network does not crash
            // the resume path. Any other exception still propagates.
            try
            {
                _bridgeToSystem?.ResumeSystem();
            }
            catch (SocketException)
            { }
        }

        /// <summary>
        /// Unlike commands, this returns the bridge result directly, with no toast and no
        /// error-code mapping.
        /// </summary>
        public Task<AOResult<DateTime[]>> LoadActiveTrackingDaysAsync()
        {
            ValidateBridge();

            return _bridgeToSystem.LoadActiveTrackingDaysAsync();
        }

        public Task<AOResult<RawTracksInfo>> LoadTrackForDayAsync(DateTime day)
        {
            ValidateBridge();

            return _bridgeToSystem.LoadTrackForDayAsync(day);
        }

        /// <summary>
        /// The public form sends the command with a null parameter; phone saving uses the private
        /// overload to pass a value.
        /// </summary>
        public Task<AOResult> ExecuteCommand(ECarExecuteCommand command) => ExecuteCommand(command, param: null);

        /// <summary>
        /// The keys are the names of AppSettings phone properties. Voice and SMS arrays need at
        /// least three entries and the customer-service array at least one. Older models also need
        /// three customer-service entries and one GSM entry. A missing key throws
        /// KeyNotFoundException and a short array throws IndexOutOfRangeException, before any
        /// command is sent.
        /// </summary>
        public async Task<AOResult> SavePhonesAsync(IDictionary<string, string[]> newPhonesGroups)
        {
            if (_bridgeToSystem == null)
            {
                throw new InvalidOperationException($"{nameof(_bridgeToSystem)}not initialized");
            }

            // Keyed by command, so each save command is queued at most once.
            IDictionary<ECarExecuteCommand, string> tasks = new Dictionary<ECarExecuteCommand, string>();

            var voiceNotificationPhones = newPhonesGroups[nameof(AppSettings.PhoneNumberVoiceNotification)];
            tasks.Add(ECarExecuteCommand.SaveVoiceNotificationPhone1, voiceNotificationPhones[0]);
            tasks.Add(ECarExecuteCommand.SaveVoiceNotificationPhone2, voiceNotificationPhones[1]);
            tasks.Add(ECarExecuteCommand.SaveVoiceNotificationPhone3, voiceNotificationPhones[2]);

            var smsNotificationPhone = newPhonesGroups[nameof(AppSettings.PhoneNumberSMSNotification)];
            tasks.Add(ECarExecuteCommand.SaveSMSNotificationPhone1, smsNotificationPhone[0]);
            tasks.Add(ECarExecuteCommand.SaveSMSNotificationPhone2, smsNotificationPhone[1]);
            tasks.Add(ECarExecuteCommand.SaveSMSNotificationPhone3, smsNotificationPhone[2]);

            var serviceNotificationPhones = newPhonesGroups[nameof(AppSettings.PhoneNumberCustomerService)];
            tasks.Add(ECarExecuteCommand.SaveServicesPhone1, serviceNotificationPhones[0]);

            // The model system is read from the property store under the demo bridge's property
            // name; the same key is used in both demo and live mode.
            var enableSystemAPIV2 = _systemModelSwitchService.GetIsModelFeature(GetProperty<EModelSystem>(nameof(BridgeToSystemDemo.ModelSystem)),
                                                                                EModelFeature.SystemApiV2);
            // Models without the SystemApiV2 feature also get the second and third service phones
            // and the GSM monitoring phone. That makes 10 commands in total, against 7 for V2
            // models.
            if (!enableSystemAPIV2)
            {
                tasks.Add(ECarExecuteCommand.SaveServicesPhone2, serviceNotificationPhones[1]);
                tasks.Add(ECarExecuteCommand.SaveServicesPhone3, serviceNotificationPhones[2]);

                var gsmMonitoringNotificationPhones = newPhonesGroups[nameof(AppSettings.PhoneNumberGSMChanelNotification)];
                // First() throws InvalidOperationException if the GSM array is empty.
                tasks.Add(ECarExecuteCommand.SaveGSMMonitoringPhone, gsmMonitoringNotificationPhones.First());
            }

            var result = new AOResult(nameof(SavePhonesAsync));

            if (enableSystemAPIV2)
            {
                // V2 models send all phones at once, so every command runs even if one fails. Each
                // failure shows its own toast through ExecuteCommandInBridge, and any failure
                // makes the whole save fail.
                var responses = await Task.WhenAll(tasks.Select(x => SendPhoneWithPreCheck(x.Key, x.Value)));
                if(responses.Any(r => !r.IsSuccess))
                {
                    result.SetFailure();
                    return result;
                }
            }
            else
            {
                // Older models send phones one at a time and stop at the first failure. For
                // example, if the third SMS phone fails, the five commands before it have already
                // run and the four after it are never sent.
                foreach (var task in tasks)
                {
                    var response = await SendPhoneWithPreCheck(task.Key, task.Value);
                    if (!response.IsSuccess)
                    {
                        result.SetFailure();
                        return result;
                    }
                }
            }

            result.SetSuccess();

            return result;
        }

        /// <summary>
        /// Throws if not connected; a failed upload is reported by toast and a failure result.
        /// </summary>
        public Task<AOResult> SendSensorsAsync(IEnumerable<Sensor> sensors)
        {
            ValidateBridge();

            return ExecuteCommandInBridge(() => _bridgeToSystem.SendSensorsAsync(sensors));
        }

        /// <summary>
        /// Forwards all autorun settings in one bridge call, with the same not-connected check and
        /// toast-based failure handling as commands.
        /// </summary>
        public Task<AOResult> SendAutomaticEngineStartSettingsAsync(EngineWorkDuration eWorkDuration,
                                                                    EngineRunRangedSetting eWarmUpAutorunSetting,
                                                                    EngineRunRangedSetting eSalonCoolingAutorunSetting,
                                                                    EngineRunRangedSetting eBatteryChargeAutorunSetting,
                                                                    IList<AutorunEngineScheduleItem> eAutorunSchedule)
        {
            ValidateBridge();

            return ExecuteCommandInBridge(() => _bridgeToSystem.SendAutomaticEngineStartSettingsAsync(eWorkDuration,
                                                                                               eWarmUpAutorunSetting,
                                                                                               eSalonCoolingAutorunSetting,
                                                                                               eBatteryChargeAutorunSetting,
                                                                                               eAutorunSchedule));
        }

        /// <summary>
        /// Forwards call, SMS and low-balance notification settings in one bridge call, with the
        /// same error handling as the other uploads.
        /// </summary>
        public Task<AOResult> SendNotificationSettingsAsync(CallNotificationSettings callNotificationSettings,
                                                            byte disarmingNotifyCallDelay,
                                                            SmsNotificationSettings smsNotificationSettings,
                                                            ushort lowBalanceNotifyValue)
        {
            ValidateBridge();

            return ExecuteCommandInBridge(() => _bridgeToSystem.SendNotificationSettingsAsync(callNotificationSettings, disarmingNotifyCallDelay, 
                                                                                                smsNotificationSettings, lowBalanceNotifyValue));
        }

        /// <summary>
        /// Shared precondition for every call that needs a live bridge; it throws
        /// InvalidOperationException instead of letting a null bridge throw NullReferenceException.
        /// </summary>
        private void ValidateBridge()
        {
            if (_bridgeToSystem == null)
            {
                throw new InvalidOperationException($"{nameof(_bridgeToSystem)}not initialized");
            }
        }

        /// <summary>
        /// The check runs when the method is called, so a missing bridge throws synchronously
        /// rather than inside the returned task.
        /// </summary>
        private Task<AOResult> ExecuteCommand(ECarExecuteCommand command, string param)
        {
            ValidateBridge();

            return ExecuteCommandInBridge(() => _bridgeToSystem.ExecuteCommandAsync(command, param));
        }

        /// <summary>
        /// Runs a bridge call and reduces its int-coded result to success or failure. On failure it
        /// first picks a toast message from the error code. OperationCanceledException is
        /// swallowed, giving a failure with no toast, while any other exception propagates to the
        /// caller.
        /// </summary>
        private async Task<AOResult> ExecuteCommandInBridge(Func<Task<AOResult<int>>> commandFunc)
        {
            var result = new AOResult(nameof(ExecuteCommandInBridge));

            try
            {
                var aoResult = await commandFunc();
                if (aoResult.IsSuccess)
                {
                    result.SetSuccess();
                    return result;
                }
                // Codes not listed below keep this generic message.
                var errorMessage = Strings.General.OperationFailedMessage;
                TimeSpan? timeSpan = null;
                // For example, an IOException that wraps a SocketException with the HostNotFound
                // code maps to that code, so the server-unavailable message is shown.
                switch (GetErrorCode(aoResult))
                {
                    case AppConstants.ServerErrorCodes.OPERATION_IS_EXECUTING:
                        errorMessage = Strings.General.OperationIsExecutingMessage;
                        timeSpan = TimeSpan.FromMilliseconds(IS_EXECUTING_MESSAGE_TIME);
                        break;
                    case AppConstants.ServerErrorCodes.TIMEOUT:
                        errorMessage = Strings.General.OperationTimeoutFailedMessage;
                        break;
                    case AppConstants.ServerErrorCodes.UNEXPECTRED_DISCONNECTION:
                    // A host-not-found socket error is shown with the same message as an
                    // unexpected disconnection.
                    case (int)SocketError.HostNotFound:
                        errorMessage = Strings.General.ServerUnavailableMessage;
                        break;
                    case AppConstants.ServerErrorCodes.CAR_DISCONNECTED:
                        errorMessage = Strings.General.CarDisconnectedMessage;
                        break;
                }

                // The toast is shown for every non-success result that is not cancelled, including
                // codes that match no case.
                _userDialogs.Toast(errorMessage, timeSpan);
            }
            catch (OperationCanceledException)
            { }

            // Reached both after a toast and after a cancellation.
            result.SetFailure();

            return result;
        }

        /// <summary>
        /// Prefers a socket error code carried by the exception, either directly or wrapped one
        /// level inside an IOException. In every other case it falls back to the int result the
        /// bridge returned. This lets socket codes and server codes be matched in the same switch.
        /// </summary>
        private int GetErrorCode(AOResult<int> aoResult)
        {
            if (aoResult.Exception != null)
            {
                if (aoResult.Exception is SocketException)
                {
                    return (aoResult.Exception as SocketException).ErrorCode;
                }
                else if (aoResult.Exception is IOException && (aoResult.Exception as IOException).InnerException is SocketException)
                {
                    return ((aoResult.Exception as IOException).InnerException as SocketException).ErrorCode;
                }
            }
            return aoResult.Result;
        }

        /// <summary>
        /// A null or whitespace-only phone such as "  " is turned into an empty string, so the save
        /// command is still sent for that slot rather than skipped.
        /// </summary>
        private Task<AOResult> SendPhoneWithPreCheck(ECarExecuteCommand command, string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
            {
                phone = string.Empty;
            }
            return ExecuteCommand(command, phone);
        }
    }
}
