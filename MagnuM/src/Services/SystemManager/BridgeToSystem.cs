/*
 * Mirrors a car system's reported state into named observable properties and sends commands and
 * settings to it, waiting for each to be confirmed. ConnectAsync builds a new protocol object,
 * attaches one handler per protocol event, connects to the car server and the tracking server
 * together, and then starts watching network changes; Disconnect detaches everything and cancels
 * pending waits. Every outgoing request goes through SendMessageToServer, which races waiters
 * stored in the shared SERVER_TASKS_COMPLETERS dictionary against a timeout. Event handlers write
 * the matching property and call TryCompleteTcs with the key their message confirms, so a request
 * finishes when the system echoes the new state. Sends fail with UNEXPECTRED_DISCONNECTION until a
 * ConnectAsync call has established the server connection.
 */
using System;
using System.Net.Sockets;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using TK.CustomMap;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.Models.AutomaticEngineStart;
using MagnuM.Models.Notifications;
using MagnuM.Objects;
using MagnuM.Resources;
using MagnuM.ProjConstants;
using MagnuM.Services.Protocol;
using MagnuM.Services.Protocol.Objects;
using MagnuM.Services.SystemModelSwitch;
using MagnuM.Services.SystemSetup;
using MagnuM.Services.Tracking;
using MagnuM.Services.Vibration;
using MagnuM.ViewModels;
using Plugin.Connectivity.Abstractions;
using static MagnuM.ProjConstants.ProtocolMessages;

namespace MagnuM.Services.SystemManager
{
    /// <summary>
    /// Adapts the protocol layer to observable properties for the UI. Each outgoing request that
    /// expects a confirmation is tracked by a string key in SERVER_TASKS_COMPLETERS, and the
    /// matching protocol event completes it with 0.
    /// </summary>
    public class BridgeToSystem : ObservableObjectStub, IBridgeToSystem
    {
        /// <summary>
        /// The only connection types that count when network sets are compared in ConnectAsync and
        /// OnConnectivityTypeChanged. Because of this filter, a change that adds or drops only some
        /// other type leaves the filtered set equal, and it is ignored.
        /// </summary>
        private static readonly ISet<ConnectionType> VALID_NETWORKS = new HashSet<ConnectionType>
        {
            ConnectionType.Cellular,
            ConnectionType.WiFi
        };

        /// <summary>
        /// Replaced by every ConnectAsync call and null before the first one. Sends, pings,
        /// reconnects and the central lock result all go through the instance held here at the time
        /// of the call.
        /// </summary>
        private ISystemProtocol _protocol;
        /// <summary>
        /// Holds the last filtered set of Cellular and WiFi connections. It starts empty, is taken
        /// from the connectivity service once a server connection is established, and is
        /// overwritten after each handled network change.
        /// </summary>
        private ISet<ConnectionType> _prevConnections = new HashSet<ConnectionType>();

        /// <summary>
        /// Controls the delayed return to Forced that OnForceStateUpdated starts for
        /// UnforcedWithCancel. It is null until the first such state, which is why every cancel
        /// uses ?. on it. A door change, CancelReforce or any later force state cancels it.
        /// </summary>
        private CancellationTokenSource _reforceCanelationTokenSource;

        /// <summary>
        /// Holds pending confirmations keyed by command name or protocol message key. There is at
        /// most one waiter per key. A second request for a busy key returns -1 instead of waiting.
        /// </summary>
        private readonly IDictionary<string, TaskCompletionSource<int>> SERVER_TASKS_COMPLETERS = new ConcurrentDictionary<string, TaskCompletionSource<int>>();

        /// <summary>
        /// Set only after ConnectAsync establishes the server connection. OnConnectivityTypeChanged
        /// reuses it together with _pinCode to connect again when a network appears.
        /// </summary>
        private CarInfo _carInfo;

        /// <summary>
        /// The tracking system ID from ConnectToTrackingServer. It stays null until a ConnectAsync
        /// whose tracking steps both succeed, so the track loaders return an error result until
        /// then.
        /// </summary>
        private string _trackingId;

        /// <summary>
        /// Kept only for the reconnect that OnConnectivityTypeChanged performs after all networks
        /// were lost and one came back.
        /// </summary>
        private string _pinCode;

        /// <summary>
        /// ModelSystem is combined with this service to decide model features such as SystemApiV2,
        /// GeofenceRadius, HasMessageTypes, Map and CommandHack.
        /// </summary>
        private readonly ISystemModelSwitchService _systemModelSwitchService;
        private readonly IVibrationService _vibrationService;
        private readonly ICarSystemsSetupsService _carSystemsSetupsService;
        private readonly IGpsTrackingService _gpsTrackingService;



        /// <summary>
        /// Only stores the services. No protocol exists until ConnectAsync, so until then sends
        /// return UNEXPECTRED_DISCONNECTION and ResumeSystem returns after the vibration check.
        /// </summary>
        public BridgeToSystem(
            IExtendedPropertyChanged realObservableObject,
            ISystemModelSwitchService systemModelSwitchService,
            IVibrationService vibrationService,
            ICarSystemsSetupsService carSystemsSetupsService,
            IGpsTrackingService gpsTrackingService)

            : base(realObservableObject)
        {
            _systemModelSwitchService = systemModelSwitchService;
            _vibrationService = vibrationService;
            _carSystemsSetupsService = carSystemsSetupsService;
            _gpsTrackingService = gpsTrackingService;
        }



        /// <summary>
        /// The == true turns the null from a missing protocol into false.
        /// </summary>
        public bool ServerConnectionWasEstablished => _protocol?.ServerConnectionWasEstablished == true;

        /// <summary>
        /// Null until a ConnectAsync call has established the server connection.
        /// </summary>
        public string CarName => _carInfo?.CarName;

        /// <summary>
        /// Each getter reads by its SP key, while the handlers write with nameof(...). A write
        /// shows here only when both strings name the same key.
        /// </summary>
        public EModelSystem ModelSystem => GetProperty<EModelSystem>(SP.ModelSystem);
        public bool IsBatteryDischarged => GetProperty<bool>(SP.IsBatteryDischarged);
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
        public bool TurboTimerMode => GetProperty<bool>(SP.TurboTimerMode);
        public bool IgnitionSupportMode => GetProperty<bool>(SP.IgnitionSupportMode);
        public string ModelName => GetProperty<string>(SP.ModelName);
        public DateTime LastCarPingDateTime => GetProperty<DateTime>(SP.LastCarPingDateTime);
        public double Balance => GetProperty<double>(SP.Balance);
        public string Currency => GetProperty<string>(SP.Currency);
        public ushort? GpsSignalLevel => GetProperty<ushort?>(SP.GpsSignalLevel);
        public ushort? GsmSignalLevel => GetProperty<ushort?>(SP.GsmSignalLevel);
        /// <summary>
        /// Written by OnCarPositionUpdated. The first position also marks the current car as having
        /// a GPS module.
        /// </summary>
        public Position CarPosition => GetProperty<Position>(SP.CarPosition);
        public DateTime LastUpdateCarPosition => GetProperty<DateTime>(SP.LastUpdateCarPosition);
        public double? EngineTemperature => GetProperty<double?>(SP.EngineTemperature);
        public double? CarVoltage => GetProperty<double?>(SP.CarVoltage);
        public double? SalonTemperature => GetProperty<double?>(SP.SalonTemperature);
        /// <summary>
        /// Replaced as a whole by each FuelValueUpdated event. No request waits on it.
        /// </summary>
        public FuelValueModel FuelLevel => GetProperty<FuelValueModel>(SP.FuelLevel);
        public StartEngineErrorCode StartEngineErrorCode => GetProperty<StartEngineErrorCode>(SP.StartEngineErrorCode);
        public string PhoneNumberGSMChanelNotification => GetProperty<string>(SP.PhoneNumberGSMChanelNotification);
        public string[] PhoneNumberCustomerService => GetProperty<string[]>(SP.PhoneNumberCustomerService);
        public string[] PhoneNumberSMSNotification => GetProperty<string[]>(SP.PhoneNumberSMSNotification);
        public string[] PhoneNumberVoiceNotification => GetProperty<string[]>(SP.PhoneNumberVoiceNotification);
        /// <summary>
        /// The sensor properties are also written by key through SP.SENSOR_TYPE_NAMES. The sensor
        /// handlers call Clone on the current value, so each property a handler touches must
        /// already hold a Sensor.
        /// </summary>
        public Sensor HitSensor => GetProperty<Sensor>(SP.HitSensor);
        public Sensor InclineSensor => GetProperty<Sensor>(SP.InclineSensor);
        public Sensor MovementSensor => GetProperty<Sensor>(SP.MovementSensor);
        public Sensor MotionSensor => GetProperty<Sensor>(SP.MotionSensor);
        public Sensor DimensionSensor => GetProperty<Sensor>(SP.DimensionSensor);
        public Sensor AdditionalSensor => GetProperty<Sensor>(SP.AdditionalSensor);
        public CallNotificationSettings NotificationCall => GetProperty<CallNotificationSettings>(SP.NotificationCall);
        public byte? NotificationAlertDisarm => GetProperty<byte?>(SP.NotificationAlertDisarm);
        public SmsNotificationSettings NotificationSMS => GetProperty<SmsNotificationSettings>(SP.NotificationSMS);
        public ushort? NotificationAlertCriticalBalance => GetProperty<ushort?>(SP.NotificationAlertCriticalBalance);
        public bool EnginePreheating => GetProperty<bool>(SP.EnginePreheating);
        public EngineRunRangedSetting EngineWarmUp => GetProperty<EngineRunRangedSetting>(SP.EngineWarmUp);
        public EngineRunRangedSetting SalonCooling => GetProperty<EngineRunRangedSetting>(SP.SalonCooling);
        public EngineRunRangedSetting BatteryCharge => GetProperty<EngineRunRangedSetting>(SP.BatteryCharge);
        /// <summary>
        /// Replaced as a whole by OnAutorunScheduleUpdated, which also confirms the RASPSTART key
        /// that SendAutomaticEngineStartSettingsAsync waits on.
        /// </summary>
        public IList<AutorunEngineScheduleItem> ScheduledList => GetProperty<IList<AutorunEngineScheduleItem>>(SP.ScheduledList);
        public EAvailableSysFunction AvailableSysFunction => GetProperty<EAvailableSysFunction>(SP.AvailableSysFunction);
        /// <summary>
        /// Fed by only one of the two history events, chosen by the HasMessageTypes feature of the
        /// current model.
        /// </summary>
        public IEnumerable<HistoryModel> HistoryMessages => GetProperty<IEnumerable<HistoryModel>>(SP.HistoryMessages);
        public MapSpan MapRegion => GetProperty<MapSpan>(SP.MapRegion);


        /// <summary>
        /// Creates a fresh protocol for each call and resets the local state. It connects to the
        /// car server and the tracking server in parallel. Reconnection on network change is armed
        /// only after the server connection succeeds.
        /// </summary>
        public async Task<AOResult<EServerConnectionResult?>> ConnectAsync(CarInfo carInfo, string pinCode)
        {
            // A new protocol object is created on each call. All handlers below attach to it, and
            // Disconnect later detaches them from whatever _protocol holds at that time.
            _protocol = new SystemProtocol();

            // Three empty slots are written to each phone list before any event arrives, because
            // UpdatePhoneStateProperty assigns by index into a copy of the current array.
            SetProperty(nameof(CentralLockOpened), true);
            SetProperty(nameof(PhoneNumberVoiceNotification), Enumerable.Repeat(string.Empty, 3).ToArray());
            SetProperty(nameof(PhoneNumberSMSNotification), Enumerable.Repeat(string.Empty, 3).ToArray());
            SetProperty(nameof(PhoneNumberCustomerService), Enumerable.Repeat(string.Empty, 3).ToArray());

            // Handlers are attached before the connection starts, so messages that arrive while
            // connecting already update properties.
            _protocol.ModelReceived += OnModelReceived;
            _protocol.BalanceUpdated += OnBalanceUpdated;
            _protocol.CarVoltageUpdated += OnCarVoltageUpdated;
            _protocol.EngineTemperatureUpdated += OnEngineTemperatureUpdated;
            _protocol.InCarTemperatureUpdated += OnInCarTemperatureUpdated;

            _protocol.CarPositionUpdated += OnCarPositionUpdated;
            _protocol.LastUpdateCarPositionUpdated += OnLastUpdateCarPositionUpdated;
            _protocol.GsmSignalLevelUpdated += OnGsmSignalLevelUpdated;
            _protocol.FuelValueUpdated += OnFuelValueUpdated;

            _protocol.GpsSignalLevelUpdated += OnGpsSignalLevelUpdated;
            _protocol.HistoryListUpdated += OnHistoryListUpdated;
            _protocol.ExtendedHistoryListUpdated += OnExtendedHistoryListUpdated;
            _protocol.LastCarPingTimeUpdated += OnLastCarPingTimeUpdated;

            _protocol.SensorsListUpdated += OnSensorsListUpdated;
            _protocol.WarningZoneUpdated += OnWarningZoneUpdated;
            _protocol.MainZoneUpdated += OnMainZoneUpdated;
            _protocol.EngineZoneUpdated += OnEngineZoneUpdated;
            _protocol.SensorsLevelsListUpdated += OnSensorsLevelsListUpdated;
            _protocol.PhoneVoiceNotificationUpdated += OnPhoneVoiceNotificationUpdated;
            _protocol.PhoneSmsNotificationUpdated += OnPhoneSmsNotificationUpdated;
            _protocol.PhoneCustomerServiceUpdated += OnPhoneCustomerServiceUpdated;
            _protocol.PhoneGSMChanelNotificationUpdated += OnPhoneGSMChanelNotificationUpdated;

            _protocol.EnginePreheatingStateUpdated += OnEnginePreheatingStateUpdated;
            _protocol.IgnitionStateUpdated += OnIgnitionStateUpdated;
            _protocol.HoodOpenStateUpdated += OnHoodOpenStateUpdated;
            _protocol.TrunkOpenStateUpdated += OnTrunkOpenStateUpdated;
            _protocol.ForceStateUpdated += OnForceStateUpdated;
            _protocol.DriverDoorOpenStateChanged += OnDriverDoorOpenStateChanged;
            _protocol.PassengerDoorOpenStateChanged += OnPassengerDoorOpenStateChanged;
            _protocol.EngineStateUpdated += OnEngineStateUpdated;
            _protocol.EngineBlockStateUpdated += OnEngineBlockStateUpdated;
            // This event only stores an error code property and completes no waiter. A failed
            // start is seen through StartEngineErrorCode rather than through a command result.
            _protocol.StartEngineFailMessageReceived += OnStartEngineFailMessageReceived;

            _protocol.AdditionalChannel1StateChanged += OnAdditionalChannel1StateChanged;
            _protocol.AdditionalChannel2StateChanged += OnAdditionalChannel2StateChanged;
            _protocol.AdditionalChannel3StateChanged += OnAdditionalChannel3StateChanged;

            _protocol.PanicStateChanged += OnPanicStateChanged;
            _protocol.ServiceModeStateChanged += OnServiceModeStateChanged;
            _protocol.AnjStateChanged += OnAnjStateChanged;
            _protocol.HeadlightsStateChanged += OnHeadlightsStateChanged;
            _protocol.TurboTimerModeStateUpdated += OnTurboTimerModeStateUpdated;
            _protocol.IgnitionSupportModeStateUpdated += OnIgnitionSupportModeStateUpdated;

            // When this reports a lost car link, OnCarConnectionStateChanged ends every pending
            // wait with CAR_DISCONNECTED.
            _protocol.CarConnectionStateChanged += OnCarConnectionStateChanged;

            _protocol.AvailableSysFunctionMessageReceived += OnAvailableSysFunctionMessageReceived;

            _protocol.CurrencyChanged += OnCurrencyChanged;

            _protocol.CallNotificationSettingsUpdated += OnCallNotificationSettingsUpdated;
            _protocol.SmsNotificationSettingsUpdated += OnSmsNotificationSettingsUpdated;
            _protocol.DisarmingNotifyCallDelayUpdated += OnDisarmingNotifyCallDelayUpdated;
            _protocol.LowBalanceNotifyValueUpdated += OnLowBalanceNotifyValueUpdated;

            _protocol.EngineWorkDurationUpdated += OnEngineWorkDurationUpdated;
            _protocol.WarmUpAutorunSettingsUpdated += OnWarmUpAutorunSettingsUpdated;
            _protocol.SaloonCoolingAutorunSettingsUpdated += OnSaloonCoolingAutorunSettingsUpdated;
            _protocol.BatteryChargeAutorunSettingsUpdated += OnBatteryChargeAutorunSettingsUpdated;
            _protocol.AutorunScheduleUpdated += OnAutorunScheduleUpdated;

            // The result carries this method's name. Its value is null until one of the branches
            // below sets it.
            var result = new AOResult<EServerConnectionResult?>(nameof(ConnectAsync));

            try
            {
                // Both tasks are started before anything is awaited, so they run at the same time.
                // If either throws, WhenAll rethrows it. Only SocketException and
                // ObjectDisposedException are turned into an error result, and other exceptions
                // reach the caller.
                var protocolConnectTask = _protocol.ConnectAsync(carInfo, pinCode);
                var trackingServiceTask = ConnectToTrackingServer(carInfo);
                await Task.WhenAll(trackingServiceTask, protocolConnectTask);

                // A tracking failure is reported as ServerIsUnaccessible even if the protocol
                // itself connected, and _trackingId is then left unchanged.
                if (!trackingServiceTask.Result.IsSuccess)
                {
                    result.SetSuccess(EServerConnectionResult.ServerIsUnaccessible);
                }
                else
                {
                    _trackingId = trackingServiceTask.Result.Result;
                    // Reading Result does not block here, because WhenAll has already completed
                    // both tasks. The value is the protocol's own connection outcome.
                    result.SetSuccess(protocolConnectTask.Result);
                }
            }
            catch (SocketException ex)
            {
                // The socket error code becomes the error id, for example "10061" for a refused
                // connection.
                result.SetError(ex.ErrorCode.ToString(), "Network exception occured", ex);
            }
            catch (ObjectDisposedException ex)
            {
                result.SetError(ex.ObjectName, "Unexpected dispose occured", ex);
            }

            // This check uses the protocol state rather than result, so a connection made before a
            // later exception still arms reconnection.
            if (_protocol.ServerConnectionWasEstablished)
            {
                _carInfo = carInfo;
                _pinCode = pinCode;

                // The connectivity service is resolved from the App container each time.
                // Disconnect resolves it again to detach the same handler.
                var connectivityService = App.Resolve<IConnectivity>();
                _prevConnections = new HashSet<ConnectionType>(connectivityService.ConnectionTypes);
                // Only Cellular and WiFi count. Other connection types are ignored when deciding
                // whether the network changed.
                _prevConnections.IntersectWith(VALID_NETWORKS);
                // The network watcher is armed only here. Before any successful connection,
                // network changes are not observed by this class.
                connectivityService.ConnectivityTypeChanged += OnConnectivityTypeChanged;               
            }

            return result;
        }

        /// <summary>
        /// Unsubscribes everything ConnectAsync attached and closes the protocol. Pending waiters
        /// are cancelled, so awaiting callers see cancellation rather than hanging.
        /// </summary>
        public void Disconnect()
        {
            // Without a protocol nothing was subscribed, so detaching is skipped and only the
            // cleanup below runs.
            if (_protocol != null)
            {
                _protocol.ModelReceived -= OnModelReceived;
                _protocol.BalanceUpdated -= OnBalanceUpdated;
                _protocol.CarVoltageUpdated -= OnCarVoltageUpdated;
                _protocol.EngineTemperatureUpdated -= OnEngineTemperatureUpdated;
                _protocol.InCarTemperatureUpdated -= OnInCarTemperatureUpdated;
                _protocol.FuelValueUpdated -= OnFuelValueUpdated;

                _protocol.CarPositionUpdated -= OnCarPositionUpdated;
                _protocol.LastUpdateCarPositionUpdated -= OnLastUpdateCarPositionUpdated;
                _protocol.GsmSignalLevelUpdated -= OnGsmSignalLevelUpdated;
                _protocol.GpsSignalLevelUpdated -= OnGpsSignalLevelUpdated;

                _protocol.SensorsListUpdated -= OnSensorsListUpdated;
                _protocol.SensorsLevelsListUpdated -= OnSensorsLevelsListUpdated;
                _protocol.WarningZoneUpdated -= OnWarningZoneUpdated;
                _protocol.MainZoneUpdated -= OnMainZoneUpdated;
                _protocol.EngineZoneUpdated -= OnEngineZoneUpdated;

                _protocol.HistoryListUpdated -= OnHistoryListUpdated;
                _protocol.ExtendedHistoryListUpdated -= OnExtendedHistoryListUpdated;
                _protocol.LastCarPingTimeUpdated -= OnLastCarPingTimeUpdated;

                _protocol.PhoneVoiceNotificationUpdated -= OnPhoneVoiceNotificationUpdated;
                _protocol.PhoneSmsNotificationUpdated -= OnPhoneSmsNotificationUpdated;
                _protocol.PhoneCustomerServiceUpdated -= OnPhoneCustomerServiceUpdated;
                _protocol.PhoneGSMChanelNotificationUpdated -= OnPhoneGSMChanelNotificationUpdated;

                _protocol.EnginePreheatingStateUpdated -= OnEnginePreheatingStateUpdated;
                _protocol.IgnitionStateUpdated -= OnIgnitionStateUpdated;
                _protocol.HoodOpenStateUpdated -= OnHoodOpenStateUpdated;
                _protocol.TrunkOpenStateUpdated -= OnTrunkOpenStateUpdated;
                _protocol.ForceStateUpdated -= OnForceStateUpdated;
                _protocol.DriverDoorOpenStateChanged -= OnDriverDoorOpenStateChanged;
                _protocol.PassengerDoorOpenStateChanged -= OnPassengerDoorOpenStateChanged;
                _protocol.EngineStateUpdated -= OnEngineStateUpdated;
                _protocol.EngineBlockStateUpdated -= OnEngineBlockStateUpdated;
                _protocol.StartEngineFailMessageReceived -= OnStartEngineFailMessageReceived;

                _protocol.AdditionalChannel1StateChanged -= OnAdditionalChannel1StateChanged;
                _protocol.AdditionalChannel2StateChanged -= OnAdditionalChannel2StateChanged;
                _protocol.AdditionalChannel3StateChanged -= OnAdditionalChannel3StateChanged;

                _protocol.PanicStateChanged -= OnPanicStateChanged;
                _protocol.ServiceModeStateChanged -= OnServiceModeStateChanged;
                _protocol.AnjStateChanged -= OnAnjStateChanged;
                _protocol.HeadlightsStateChanged -= OnHeadlightsStateChanged;
                _protocol.TurboTimerModeStateUpdated -= OnTurboTimerModeStateUpdated;
                _protocol.IgnitionSupportModeStateUpdated -= OnIgnitionSupportModeStateUpdated;

                _protocol.CarConnectionStateChanged -= OnCarConnectionStateChanged;

                _protocol.AvailableSysFunctionMessageReceived -= OnAvailableSysFunctionMessageReceived;

                _protocol.CurrencyChanged -= OnCurrencyChanged;

                _protocol.CallNotificationSettingsUpdated -= OnCallNotificationSettingsUpdated;
                _protocol.SmsNotificationSettingsUpdated -= OnSmsNotificationSettingsUpdated;
                _protocol.DisarmingNotifyCallDelayUpdated -= OnDisarmingNotifyCallDelayUpdated;
                _protocol.LowBalanceNotifyValueUpdated -= OnLowBalanceNotifyValueUpdated;

                _protocol.EngineWorkDurationUpdated -= OnEngineWorkDurationUpdated;
                _protocol.WarmUpAutorunSettingsUpdated -= OnWarmUpAutorunSettingsUpdated;
                _protocol.SaloonCoolingAutorunSettingsUpdated -= OnSaloonCoolingAutorunSettingsUpdated;
                _protocol.BatteryChargeAutorunSettingsUpdated -= OnBatteryChargeAutorunSettingsUpdated;
                _protocol.AutorunScheduleUpdated -= OnAutorunScheduleUpdated;

                // Detaching this handler stops OnConnectivityTypeChanged from reconnecting the
                // protocol that is about to be closed.
                App.Resolve<IConnectivity>().ConnectivityTypeChanged -= OnConnectivityTypeChanged;

                // The protocol is closed after all handlers are detached, so events raised while
                // it shuts down no longer reach this object.
                _protocol.Disconnect();
            }

            // This runs even when no protocol exists, so vibration and waiters are always cleared.
            _vibrationService.StopVibrate();
            // A cancelled waiter makes the awaiting SendMessageToServer throw an
            // OperationCanceledException to its caller, because that method does not catch it.
            foreach (var tcs in SERVER_TASKS_COMPLETERS.Values)
            {
                tcs.TrySetCanceled();
            }

            // Clearing the dictionary frees every key, so requests after the next ConnectAsync are
            // not rejected as already executing.
            SERVER_TASKS_COMPLETERS.Clear();
        }

        /// <summary>
        /// Stops vibration and the periodic ping. ResumeSystem restarts both, the vibration only if
        /// AlarmOn is still true.
        /// </summary>
        public void SleepSystem()
        {
            _vibrationService.StopVibrate();
            _protocol?.StopPing();
        }

        /// <summary>
        /// Restarts vibration if panic is still on, then pings at once so the state refreshes
        /// before periodic pinging resumes.
        /// </summary>
        public void ResumeSystem()
        {
            // AlarmOn holds the last panic state that OnPanicStateChanged stored.
            if (GetProperty<bool>(nameof(AlarmOn)))
            {
                _vibrationService.StartVibrate();
            }

            if (_protocol == null)
            {
                return;
            }

            // Network and dispose errors from the immediate ping are ignored. StartPing still runs
            // afterwards.
            try
            {
                // An immediate ping refreshes the state without waiting for the first periodic
                // ping.
                _protocol.PingImmediatelly();
            }
            catch (System.IO.IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            // Periodic pinging restarts even when the immediate ping above threw one of the
            // ignored exceptions.
            _protocol.StartPing();
        }

        /// <summary>
        /// Returns a completed error task without calling the tracking service when no tracking ID
        /// is known.
        /// </summary>
        public Task<AOResult<DateTime[]>> LoadActiveTrackingDaysAsync()
        {
            // _trackingId is set only when the tracking server login and ID lookup succeeded in
            // ConnectAsync.
            if (string.IsNullOrWhiteSpace(_trackingId))
            {
                return CreateTrackIdErrorAOResult<DateTime[]>(nameof(LoadActiveTrackingDaysAsync));
            }
            return _gpsTrackingService.GetActiveTrackingDaysAsync(_trackingId);
        }

        public Task<AOResult<RawTracksInfo>> LoadTrackForDayAsync(DateTime day)
        {
            if (string.IsNullOrWhiteSpace(_trackingId))
            {
                return CreateTrackIdErrorAOResult<RawTracksInfo>(nameof(LoadTrackForDayAsync));
            }

            // The same tracking ID check guards this call. day is passed as given.
            return _gpsTrackingService.GetTrakAsync(_trackingId, day);
        }

        /// <summary>
        /// Sends one car command and waits for the event that confirms it. The nested
        /// CancelStartEngine call takes this same path and waits for its own Stopped echo before
        /// Unforce is tried.
        /// </summary>
        public async Task<AOResult<int>> ExecuteCommandAsync(ECarExecuteCommand command, string parameter = null)
        {
            // Stays null when no start needs to be cancelled. In that case the check below passes
            // straight through.
            AOResult<int> releaseStartResult = null;

            // Unforce while the engine is still starting first cancels the start. If that cancel
            // fails, its result is returned and Unforce is never sent.
            if (command == ECarExecuteCommand.Unforce && GetProperty<EEngineState>(nameof(StateEngine)) == EEngineState.Starting)
            {
                // Example: with StateEngine == Starting, Unforce first sends CancelStartEngine and
                // waits up to the timeout for a Stopped echo. Only a success lets Unforce
                // continue.
                releaseStartResult = await ExecuteCommandAsync(command: ECarExecuteCommand.CancelStartEngine);
            }

            if (releaseStartResult != null && !releaseStartResult.IsSuccess)
            {
                return releaseStartResult;
            }

            // This lambda runs inside SendMessageToServer after the connection checks and any
            // reconnect. Its int result is mapped there to success or error.
            return await SendMessageToServer(() =>
            {
                // The enum name is the completer key. Event handlers complete the same key through
                // TryCompleteTcs(ECarExecuteCommand).
                var commandKey = command.ToString();
                if (SERVER_TASKS_COMPLETERS.ContainsKey(commandKey))
                {
                    return Task.FromResult(AppConstants.ServerErrorCodes.OPERATION_IS_EXECUTING); // Did not wait for previous command
                }

                // Cancelling the 30 s re-force timer started in OnForceStateUpdated stops
                // StateForce from flipping back to Forced.
                if (command == ECarExecuteCommand.CancelReforce && _reforceCanelationTokenSource != null)
                {
                    // The timer is cancelled before anything is sent. If the CancelReforce command
                    // then fails, StateForce still does not return to Forced by itself.
                    _reforceCanelationTokenSource.Cancel();
                }

                // executeCommand is what goes on the wire, while commandKey and the switch below
                // keep using the requested command.
                var executeCommand = command;

                // The key stays the originally requested command even when another command is
                // sent. For example, Force in ignition support mode sends CloseCentralLock, but
                // the caller still waits on "Force".
                if (command == ECarExecuteCommand.Force && GetProperty<bool>(nameof(IgnitionSupportMode)))
                {
                    // Because the switch below still sees Force, a "Force" waiter is registered
                    // here instead of the central lock shortcut. It is completed by a Forced echo
                    // or by turbo timer mode turning on.
                    executeCommand = ECarExecuteCommand.CloseCentralLock;
                }
                else if (command == ECarExecuteCommand.Unforce && GetProperty<bool>(nameof(TurboTimerMode)))
                {
                    // Unforce in turbo timer mode sends OpenCentralLock but waits on "Unforce".
                    // The OpenCentralLock repeat below can then apply to this Unforce as well.
                    executeCommand = ECarExecuteCommand.OpenCentralLock;
                }

                _protocol.ExecuteCommand(executeCommand, parameter);

                // For models with the CommandHack feature, OpenCentralLock is sent a second time
                // 250 ms later. The repeat is fire-and-forget and its result is not observed.
                if (executeCommand == ECarExecuteCommand.OpenCentralLock && _systemModelSwitchService.GetIsModelFeature(GetProperty<EModelSystem>(nameof(ModelSystem)), EModelFeature.CommandHack))
                {
                    // The delayed send uses _protocol as it is 250 ms later and is not awaited.
                    // Any exception it throws stays in the continuation task.
                    Task.Delay(250).ContinueWith(t => _protocol.ExecuteCommand(executeCommand, parameter));
                }

                // Central lock commands do not wait for a server echo. They update
                // CentralLockOpened locally and report success only if the car connection is up.
                switch (command)
                {
                    case ECarExecuteCommand.OpenCentralLock:
                        // Both central lock cases return at once without adding a waiter. Their
                        // keys are therefore never busy, and a repeated lock command is never
                        // rejected.
                        return ChangeCentralLockState(true);
                    case ECarExecuteCommand.CloseCentralLock:
                        return ChangeCentralLockState(false);
                    default:
                        // This waiter ends with 0 from the confirming handler, or with
                        // CAR_DISCONNECTED when the car link drops. Disconnect cancels it, and
                        // after a timeout it is removed by SendMessageToServer.
                        var tcs = new TaskCompletionSource<int>();
                        SERVER_TASKS_COMPLETERS.Add(commandKey, tcs);
                        return tcs.Task;
                }
            }, nameof(ExecuteCommandAsync), command.ToString());
        }

        /// <summary>
        /// Sends every sensor setting in one protocol call and succeeds only after each expected
        /// confirmation key has completed with 0.
        /// </summary>
        public Task<AOResult<int>> SendSensorsAsync(IEnumerable<Sensor> sensors)
        {
            // Legacy systems confirm sensors with two messages. API v2 confirms each sensor zone
            // separately, so all ten keys must arrive before the call succeeds.
            IList<string> tcsKeys = new List<string> { "SENSORS", "SENSLEVS" };

            // The model features are read once, when the method is called. A model change that
            // arrives while the call is waiting does not change the key list.
            if (IsSystemApiV2)
            {
                // These strings must equal the keys that the zone handlers look up in
                // MAIN_ZONE_MESSAGES, WARNING_ZONE_MESSAGES and ENGINE_ZONE_MESSAGES, or the wait
                // for them ends only by timeout.
                tcsKeys = new List<string>
                {
                    "SENSORS",
                    "SENS_SHOCK_M",
                    "SENS_SHOCK_W",
                    "SENS_SHOCK_E",
                    "SENS_TILT_M",
                    "SENS_TILT_W",
                    "SENS_TILT_E",
                    "SENS_SPACE_M",
                    "SENS_SPACE_W",
                    "SENS_SPACE_E"
                };

                // With geofence enabled, the motion main zone is confirmed as "DISTANCE", matching
                // OnMainZoneUpdated.
                if (IsGeofenceEnabled)
                {
                    tcsKeys.Add("DISTANCE");
                }
            }
            
            // The async lambda becomes the send function whose task SendMessageToServer races
            // against the timeout.
            return SendMessageToServer(async () =>
            {
                // If any key is already pending, the whole batch is rejected, so two overlapping
                // sends never share completers.
                if (tcsKeys.Intersect(SERVER_TASKS_COMPLETERS.Keys).Any())
                {
                    return AppConstants.ServerErrorCodes.OPERATION_IS_EXECUTING; // Did not wait for previous command
                }

                _protocol.SendSensors(sensors);

                // Every key gets its own waiter, and all waiters are collected so that they can be
                // awaited together.
                IList<Task<int>> waitingTasks = new List<Task<int>>();
                foreach (var key in tcsKeys)
                {
                    var tcs = new TaskCompletionSource<int>(); 
                    SERVER_TASKS_COMPLETERS.Add(key, tcs);
                    waitingTasks.Add(tcs.Task);
                }

                // Waits for every key. The first non-zero code is returned, and if all are 0 the
                // call succeeds.
                var result = await Task.WhenAll(waitingTasks);
                // Results are checked in key order. Example: if SENSORS completes with 0 and the
                // car link then drops, the rest get CAR_DISCONNECTED, and that code is returned.
                foreach (var r in result)
                {
                    if (r != AppConstants.ALL_OK)
                    {
                        return r;
                    }
                }
                return AppConstants.ALL_OK;
            }, nameof(SendSensorsAsync), tcsKeys.ToArray());
        }

        /// <summary>
        /// Sends work duration, the three autorun range settings and the schedule in one protocol
        /// call. It succeeds once all five confirmation keys have completed with 0.
        /// </summary>
        public Task<AOResult<int>> SendAutomaticEngineStartSettingsAsync(
            EngineWorkDuration eWorkDuration, EngineRunRangedSetting eWarmUpAutorunSetting,
            EngineRunRangedSetting eSalonCoolingAutorunSetting, EngineRunRangedSetting eBatteryChargeAutorunSetting,
            IList<AutorunEngineScheduleItem> eAutorunSchedule)
        {
            // These settings messages exist only on the v2 API. Callers must check the model
            // first, or this throws.
            if (!IsSystemApiV2)
            {
                // The method throws before SendMessageToServer runs, so the caller gets an
                // exception rather than an error result.
                throw new InvalidOperationException("This API method not compatible with old system!");
            }

            // One key per echoed message. Each key is completed by the matching On…Updated
            // handler.
            var tcsKeys = new[] { "ENGTIME", "AUTOSTART1", "AUTOSTART2", "AUTOSTART3", "RASPSTART" };

            // It follows the same pattern as SendSensorsAsync: reject the batch if any key is
            // busy, send, register the waiters, then wait for all of them.
            return SendMessageToServer(async () =>
            {
                if (tcsKeys.Intersect(SERVER_TASKS_COMPLETERS.Keys).Any())
                {
                    return AppConstants.ServerErrorCodes.OPERATION_IS_EXECUTING; // Did not wait for previous command
                }

                // One call carries all five values. The handlers OnEngineWorkDurationUpdated,
                // OnWarmUpAutorunSettingsUpdated, OnSaloonCoolingAutorunSettingsUpdated,
                // OnBatteryChargeAutorunSettingsUpdated and OnAutorunScheduleUpdated each complete
                // one key.
                _protocol.SendAutomaticEngineStartSettings(eWorkDuration, eWarmUpAutorunSetting,
                        eSalonCoolingAutorunSetting, eBatteryChargeAutorunSetting, eAutorunSchedule);

                IList<Task<int>> waitingTasks = new List<Task<int>>();
                foreach (var key in tcsKeys)
                {
                    var tcs = new TaskCompletionSource<int>();
                    SERVER_TASKS_COMPLETERS.Add(key, tcs);
                    waitingTasks.Add(tcs.Task);
                }

                // If any echo is missing, this await does not finish, and the timeout in
                // SendMessageToServer decides the result.
                var result = await Task.WhenAll(waitingTasks);
                foreach (var r in result)
                {
                    if (r != AppConstants.ALL_OK)
                    {
                        return r;
                    }
                }
                return AppConstants.ALL_OK;
            }, nameof(SendAutomaticEngineStartSettingsAsync), tcsKeys);
        }

        /// <summary>
        /// Sends call, disarm-delay, SMS and low-balance notification settings in one protocol
        /// call, then waits for four confirmation keys.
        /// </summary>
        public Task<AOResult<int>> SendNotificationSettingsAsync(
            CallNotificationSettings callNotificationSettings, byte disarmingNotifyCallDelay,
            SmsNotificationSettings smsNotificationSettings, ushort lowBalanceNotifyValue)
        {
            if (!IsSystemApiV2)
            {
                // The v2 check works here as it does in SendAutomaticEngineStartSettingsAsync: the
                // exception is thrown before any connection check.
                throw new InvalidOperationException("This API method not compatible with old system!");
            }

            // Keys match the handlers OnSmsNotificationSettingsUpdated,
            // OnCallNotificationSettingsUpdated, OnDisarmingNotifyCallDelayUpdated and
            // OnLowBalanceNotifyValueUpdated.
            var tcsKeys = new[] { "NOTIFICAT_SMS", "NOTIFICAT_CALL", "ALERT_DISARM", "ALERT_CRITIC_BALANCE" };

            // If any of the four keys is still held by an earlier request, the batch returns
            // OPERATION_IS_EXECUTING without sending anything.
            return SendMessageToServer(async () =>
            {
                if (tcsKeys.Intersect(SERVER_TASKS_COMPLETERS.Keys).Any())
                {
                    return AppConstants.ServerErrorCodes.OPERATION_IS_EXECUTING; // Did not wait for previous command
                }

                // disarmingNotifyCallDelay and lowBalanceNotifyValue are passed as given, with no
                // range check here.
                _protocol.SendNotificationSettings(callNotificationSettings, disarmingNotifyCallDelay, smsNotificationSettings, lowBalanceNotifyValue);

                IList<Task<int>> waitingTasks = new List<Task<int>>();
                foreach (var key in tcsKeys)
                {
                    var tcs = new TaskCompletionSource<int>();
                    SERVER_TASKS_COMPLETERS.Add(key, tcs);
                    waitingTasks.Add(tcs.Task);
                }

                // The first non-zero code in the order NOTIFICAT_SMS, NOTIFICAT_CALL,
                // ALERT_DISARM, ALERT_CRITIC_BALANCE becomes the method's result code.
                var result = await Task.WhenAll(waitingTasks);
                foreach (var r in result)
                {
                    if (r != AppConstants.ALL_OK)
                    {
                        return r;
                    }
                }
                return AppConstants.ALL_OK;
            }, nameof(SendNotificationSettingsAsync), tcsKeys);
        }


        /// <summary>
        /// These feature checks read ModelSystem each time. Before OnModelReceived has run, they
        /// use whatever value ModelSystem holds by default.
        /// </summary>
        private bool IsSystemApiV2 => _systemModelSwitchService.GetIsModelFeature(GetProperty<EModelSystem>(nameof(ModelSystem)), EModelFeature.SystemApiV2);

        private bool IsGeofenceEnabled => _systemModelSwitchService.GetIsModelFeature (GetProperty<EModelSystem>(nameof(ModelSystem)), EModelFeature.GeofenceRadius);

        /// <summary>
        /// This feature decides which of the two history events OnHistoryListUpdated and
        /// OnExtendedHistoryListUpdated lets through.
        /// </summary>
        private bool IsExtendedHistoryEnabled => _systemModelSwitchService.GetIsModelFeature (GetProperty<EModelSystem>(nameof(ModelSystem)), EModelFeature.HasMessageTypes);



        /// <summary>
        /// Returns an already completed task holding an error. The message names the current model,
        /// and no tracking request is made.
        /// </summary>
        private Task<AOResult<T>> CreateTrackIdErrorAOResult<T>(string methodName)
        {
            var result = new AOResult<T>();
            result.SetError(methodName, $"This method can't be called for {GetProperty<EModelSystem>(nameof(ModelSystem))}: _trackingId is null");
            return Task.FromResult(result);
        }

        /// <summary>
        /// Runs two steps in order: authorize with the tracking service, then look up the tracking
        /// ID for the car. A failure at either step returns a failure with no ID, and ConnectAsync
        /// reports that as ServerIsUnaccessible.
        /// </summary>
        private async Task<AOResult<string>> ConnectToTrackingServer(CarInfo carInfo)
        {
            var result = new AOResult<string>();
            var trackingServiceLoginResult = await _carSystemsSetupsService.TrackingServiceAuthorizeAsync();
            if (!trackingServiceLoginResult.IsSuccess)
            {
                result.SetFailure();
                return result;
            }

            var gpsTrackingServiceResult = await _gpsTrackingService.GetTrackingSystemIdAsync(carInfo);
            if (!gpsTrackingServiceResult.IsSuccess)
            {
                result.SetFailure();
                return result;
            }

            // The looked-up ID is the value that ConnectAsync stores in _trackingId.
            result.SetSuccess(gpsTrackingServiceResult.Result);
            return result;
        }

        /// <summary>
        /// Wraps a send and its confirmation wait. It fails fast when the connection was never
        /// established and reconnects first when the link is down. It maps 0 to success and any
        /// other code to an error that carries errorId.
        /// </summary>
        private async Task<AOResult<int>> SendMessageToServer(Func<Task<int>> sendMessageTaskFunc, string errorId, params string[] tcsKeys)
        {
            // A new result is made per call, and it is returned on every path, including the early
            // exit.
            var result = new AOResult<int>();
            // Both checks are needed. _protocol is null before the first ConnectAsync, and
            // ServerConnectionWasEstablished stays false if that connect failed.
            if (_protocol == null || !_protocol.ServerConnectionWasEstablished)
            {
                // The send function is never invoked on this path, so no keys are registered and
                // none need removing.
                result.SetResult(AppConstants.ServerErrorCodes.UNEXPECTRED_DISCONNECTION, false, "ServerConnectionDidntEstablished", "Server connection didnt established");
                return result;
            }

            try
            {
                if (!_protocol.IsServerConnectionWorking)
                {
                    // A reconnect that throws IOException, SocketException or
                    // ObjectDisposedException skips the send, and the result becomes an error.
                    await _protocol.ReconnectAsync();
                }
                // The 20000 ms delay races the confirmation wait. If no event arrives within 20 s,
                // the result is TIMEOUT, and the keys are removed below so
                // the next request is not rejected as busy.
                var checkedReuslt = await Task.WhenAny(
                    Task.Delay(AppConstants.SERVER_RESPONCE_TO_MESSAGE_TIMEOUT).ContinueWith(t => AppConstants.ServerErrorCodes.TIMEOUT),
                    sendMessageTaskFunc());

                // The winner is either the delay continuation, which yields TIMEOUT, or the send
                // task with its own code. The losing task is left running, so a late echo still
                // completes its waiter.
                var execResult = await checkedReuslt;
                // Only ALL_OK counts as success. Every other code, including TIMEOUT and
                // CAR_DISCONNECTED, becomes an unsuccessful result that keeps its code.
                if (execResult == AppConstants.ALL_OK)
                {
                    result.SetSuccess(AppConstants.ALL_OK);
                }
                else
                {
                    // The result keeps the numeric code, so callers can tell TIMEOUT,
                    // CAR_DISCONNECTED and OPERATION_IS_EXECUTING apart.
                    result.SetResult(execResult, false, errorId, $"API error occured: {execResult}");

                    // Keys are kept when the result is OPERATION_IS_EXECUTING, because
                    // that code means another request still owns those keys.
                    if (execResult != AppConstants.ServerErrorCodes.OPERATION_IS_EXECUTING)
                    {
                        // Removing the keys here lets a timed-out or failed request be retried.
                        // Without this step, any later request sharing a key would get -1 forever.
                        foreach (var tcsKey in tcsKeys)
                        {
                            // Keys that were already completed and removed, or cleared on a lost
                            // car link, are simply not found here, and Remove then has no effect.
                            SERVER_TASKS_COMPLETERS.Remove(tcsKey);
                        }
                    }
                }
            }
            catch (System.IO.IOException ex)
            {
                result.SetError(errorId, ex.Message, ex);
            }
            catch (SocketException ex)
            {
                result.SetError(errorId, ex.Message, ex);
            }
            catch (ObjectDisposedException ex)
            {
                // A disposed protocol is reported with the same code as a connection that was
                // never established.
                result.SetResult(AppConstants.ServerErrorCodes.UNEXPECTRED_DISCONNECTION, false, errorId, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Reacts only when the set of usable networks changes. Gaining a network reconnects from
        /// scratch, losing all networks disconnects, and switching between them reconnects.
        /// </summary>
        private async void OnConnectivityTypeChanged(object sender, ConnectivityTypeChangedEventArgs e)
        {
            // Example: a change to WiFi plus Bluetooth filters to {WiFi}. If the previous set was
            // also {WiFi}, the method returns without touching the connection.
            var curConnections = new HashSet<ConnectionType>(e.ConnectionTypes);
            curConnections.IntersectWith(VALID_NETWORKS);
            if (_prevConnections.SetEquals(curConnections))
            {
                return;
            }

            try
            {
                // Example: {} to {Cellular} connects again from the stored car info and pin.
                // {WiFi} to {} disconnects. {WiFi} to {Cellular} reconnects.
                if (_prevConnections.Count == 0 && curConnections.Count != 0)
                {
                    // This reuses the protocol object kept in _protocol, so the handlers attached
                    // in ConnectAsync stay in place.
                    await _protocol.ConnectAsync(_carInfo, _pinCode);
                }
                else if (_prevConnections.Count != 0 && curConnections.Count == 0)
                {
                    // Only the protocol is closed here. The handlers and the network watcher stay
                    // attached, so a later network brings the connection back through the branch
                    // above.
                    _protocol.Disconnect();
                }
                else
                {
                    await _protocol.ReconnectAsync();
                }
            }
            catch (SocketException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            // The new set is stored even when reconnecting threw, so the same change is not
            // retried.
            _prevConnections = curConnections;
        }

        /// <summary>
        /// The property changes even when the car is offline. Example: OpenCentralLock with no car
        /// connection sets CentralLockOpened to true and still returns CAR_DISCONNECTED.
        /// </summary>
        private Task<int> ChangeCentralLockState(bool state)
        {
            SetProperty(nameof(CentralLockOpened), state);
            return Task.FromResult(
                _protocol.CarConnectionEstablished
                    ? AppConstants.ALL_OK
                    : AppConstants.ServerErrorCodes.CAR_DISCONNECTED
            );
        }

        /// <summary>
        /// The GPS check runs against the previous ModelSystem, before the new model is stored.
        /// </summary>
        private void OnModelReceived(EModelSystem model, string modelFullName)
        {
            // The current car comes from the setups service. The GPS module is added to the newly
            // received model when the stored car has one and the previous model lacked the Map
            // feature.
            if (_carSystemsSetupsService.CurrentCar.IsHasGPSModule && !_systemModelSwitchService.GetIsModelFeature(GetProperty<EModelSystem>(nameof(ModelSystem)), EModelFeature.Map))
            {
                _systemModelSwitchService.AddGPSModule(model);
            }

            // The model is stored before its name. Both are stored after the GPS step, so feature
            // checks inside that step still see the old model.
            SetProperty(nameof(ModelSystem), model);
            SetProperty(nameof(ModelName), modelFullName);
        }

        private void OnBalanceUpdated(double balance)
        {
            SetProperty(nameof(Balance), balance);
        }

        private void OnCarVoltageUpdated(double? carVoltage)
        {
            SetProperty(nameof(CarVoltage), carVoltage);
        }

        private void OnEngineTemperatureUpdated(double? temperature)
        {
            SetProperty(nameof(EngineTemperature), temperature);
        }

        private void OnFuelValueUpdated(FuelValueModel fuelLevel)
        {
            SetProperty(nameof(FuelLevel), fuelLevel);
        }

        private void OnInCarTemperatureUpdated(double? temperature)
        {
            SetProperty(nameof(SalonTemperature), temperature);
        }

        /// <summary>
        /// The first position received marks the current car as having a GPS module and persists
        /// that.
        /// </summary>
        private void OnCarPositionUpdated(Position position)
        {
            // After the first position, IsHasGPSModule is true, so later positions skip the GPS
            // setup and only update CarPosition.
            if (!_carSystemsSetupsService.CurrentCar.IsHasGPSModule)
            {
                var carModel = GetProperty<EModelSystem>(nameof(ModelSystem));
                _systemModelSwitchService.AddGPSModule(carModel);
                _carSystemsSetupsService.CurrentCar.IsHasGPSModule = true;
                // The updated car is persisted through the setups service, so the GPS flag is kept
                // for the next OnModelReceived check.
                _carSystemsSetupsService.UpdateCurrentCar(_carSystemsSetupsService.CurrentCar);
            }

            SetProperty(nameof(CarPosition), position);
        }

        private void OnLastUpdateCarPositionUpdated(DateTime time)
        {
            SetProperty(nameof(LastUpdateCarPosition), time);
        }

        private void OnGsmSignalLevelUpdated(ushort? signalLevel)
        {
            SetProperty(nameof(GsmSignalLevel), signalLevel);
        }

        private void OnGpsSignalLevelUpdated(ushort? signalLevel)
        {
            SetProperty(nameof(GpsSignalLevel), signalLevel);
        }

        /// <summary>
        /// Only one of the two history feeds is shown, chosen by whether the model has message
        /// types.
        /// </summary>
        private void OnHistoryListUpdated(IEnumerable<HistoryModel> historyList)
        {
            // The plain history list is dropped whenever the model has message types. The extended
            // list is then the only source.
            if (IsExtendedHistoryEnabled)
            {
                return;
            }

            SetProperty(nameof(HistoryMessages), historyList);
        }

        private void OnExtendedHistoryListUpdated(IEnumerable<HistoryModel> historyList)
        {
            if (!IsExtendedHistoryEnabled)
            {
                return;
            }

            SetProperty(nameof(HistoryMessages), historyList);
        }

        private void OnLastCarPingTimeUpdated(DateTime lastCarPingTime)
        {
            SetProperty(nameof(LastCarPingDateTime), lastCarPingTime);
        }

        /// <summary>
        /// Each sensor is cloned before it changes, so SetProperty sees a new instance. A model
        /// sensor type missing from sensorStates throws KeyNotFoundException.
        /// </summary>
        private void OnSensorsListUpdated(IDictionary<ECarSensorType, SensorState> sensorStates)
        {
            // The sensor types come from the current model. A sensor type that the message holds
            // but the model lacks is ignored.
            var carModel = GetProperty<EModelSystem>(nameof(ModelSystem));
            foreach (var sensorType in carModel.GetAvailableSensorTypes())
            {
                // SENSOR_TYPE_NAMES maps each sensor type to the property key under which that
                // Sensor is stored.
                var curConfigs = GetProperty<Sensor>(SP.SENSOR_TYPE_NAMES[sensorType]);
                var curState = sensorStates[sensorType];
                var newState = (Sensor)curConfigs.Clone();

                // Only the two on/off flags are copied, while the zone levels in the clone keep
                // their current values.
                newState.MainZoneOn = curState.MainZoneOn;
                newState.WarningZoneOn = curState.WarningZoneOn;

                SetProperty(SP.SENSOR_TYPE_NAMES[sensorType], newState);
            }

            // SENSORS is confirmed once, after every sensor property has been updated.
            TryCompleteTcs("SENSORS");
        }

        /// <summary>
        /// Legacy systems only. On v2 the levels arrive per zone through the handlers below.
        /// </summary>
        private void OnSensorsLevelsListUpdated(IDictionary<ECarSensorType, SensorLevel> sensorLevels)
        {
            // On v2 systems the zone handlers below own the levels, so this message is ignored and
            // SENSLEVS stays pending.
            if (IsSystemApiV2)
            {
                return;
            }

            var carModel = GetProperty<EModelSystem>(nameof(ModelSystem));
            foreach (var sensorType in carModel.GetAvailableSensorTypes())
            {
                var curConfigs = GetProperty<Sensor>(SP.SENSOR_TYPE_NAMES[sensorType]);
                // A sensor type that the model has but the message lacks throws
                // KeyNotFoundException before SENSLEVS is confirmed.
                var curLevel = sensorLevels[sensorType];
                var newState = (Sensor)curConfigs.Clone();

                // The three sensitivities fill the main zone, warning zone and engine running
                // values of the clone.
                newState.MainZoneValue = curLevel.MainZoneSensitivity;
                newState.WarningZoneValue = curLevel.WarningZoneSensitivity;
                newState.EngineTurnOnValue = curLevel.MainZoneWithTheEngineRunningSensitivity;

                SetProperty(SP.SENSOR_TYPE_NAMES[sensorType], newState);
            }

            TryCompleteTcs("SENSLEVS");
        }

        private void OnWarningZoneUpdated(ECarSensorType type, double val)
        {
            if (!IsSystemApiV2)
            {
                return;
            }
            // Each v2 zone message changes one value of one sensor. The other values in the clone
            // are kept.
            var curState = GetProperty<Sensor>(SP.SENSOR_TYPE_NAMES[type]);
            var newState = (Sensor)curState.Clone();
            newState.WarningZoneValue = val;
            SetProperty(SP.SENSOR_TYPE_NAMES[type], newState);

            // The confirmed key is the warning zone message name for this sensor type, one of the
            // keys SendSensorsAsync registers on v2.
            TryCompleteTcs(WARNING_ZONE_MESSAGES[type]);
        }

        private void OnMainZoneUpdated(ECarSensorType type, double val)
        {
            if (!IsSystemApiV2)
            {
                return;
            }

            // As with the warning zone, only MainZoneValue changes on a copy of the current
            // sensor.
            var curState = GetProperty<Sensor>(SP.SENSOR_TYPE_NAMES[type]);
            var newState = (Sensor)curState.Clone();
            newState.MainZoneValue = val;
            SetProperty(SP.SENSOR_TYPE_NAMES[type], newState);

            // With geofence enabled, the motion main zone value confirms the "DISTANCE" key
            // instead of the regular zone message.
            if (IsGeofenceEnabled && type == ECarSensorType.Motion)
            {
                TryCompleteTcs("DISTANCE");
            }
            else
            {
                TryCompleteTcs(MAIN_ZONE_MESSAGES[type]);
            }
        }

        private void OnEngineZoneUpdated(ECarSensorType type, double val)
        {
            if (!IsSystemApiV2)
            {
                return;
            }
            // This handler writes the value used while the engine runs, stored in
            // EngineTurnOnValue.
            var curState = GetProperty<Sensor>(SP.SENSOR_TYPE_NAMES[type]);
            var newState = (Sensor)curState.Clone();
            newState.EngineTurnOnValue = val;
            SetProperty(SP.SENSOR_TYPE_NAMES[type], newState);

            // Completes the engine zone key for this sensor type. A type missing from
            // ENGINE_ZONE_MESSAGES throws.
            TryCompleteTcs(ENGINE_ZONE_MESSAGES[type]);
        }

        private void OnPhoneVoiceNotificationUpdated(string phone, byte index)
        {
            // index is the slot from the message. The confirmed command is
            // SaveVoiceNotificationPhone1 moved forward by that index.
            UpdatePhoneStateProperty(nameof(PhoneNumberVoiceNotification), phone, index, ECarExecuteCommand.SaveVoiceNotificationPhone1);
        }

        private void OnPhoneSmsNotificationUpdated(string phone, byte index)
        {
            UpdatePhoneStateProperty(nameof(PhoneNumberSMSNotification), phone, index, ECarExecuteCommand.SaveSMSNotificationPhone1);
        }

        private void OnPhoneCustomerServiceUpdated(string phone, byte index)
        {
            UpdatePhoneStateProperty(nameof(PhoneNumberCustomerService), phone, index, ECarExecuteCommand.SaveServicesPhone1);
        }

        /// <summary>
        /// An index of 3 or more throws ArgumentOutOfRangeException from the list indexer before
        /// any property or waiter changes.
        /// </summary>
        private void UpdatePhoneStateProperty(string propertyName, string phone, byte index, ECarExecuteCommand startCommand)
        {
            // Replaces one slot in a copy of the current array. The index must lie within the
            // three slots set up in ConnectAsync.
            var list = new List<string>(GetProperty<string[]>(propertyName)) {[index] = phone};
            // A new array is stored rather than the old one being changed, so SetProperty receives
            // a different instance.
            SetProperty(propertyName, list.ToArray());

            // The key is formed by adding index to the first enum value. For example, index 2 with
            // SaveSMSNotificationPhone1 gives the member two positions later, whose name is the
            // waiting key.
            TryCompleteTcs(startCommand + index);
        }

        private void OnPhoneGSMChanelNotificationUpdated(string phone)
        {
            // The GSM channel has a single number, so there is no index, and the fixed
            // SaveGSMMonitoringPhone key is confirmed.
            SetProperty(nameof(PhoneNumberGSMChanelNotification), phone);
            TryCompleteTcs(ECarExecuteCommand.SaveGSMMonitoringPhone);
        }

        private void OnIgnitionStateUpdated(bool state)
        {
            SetProperty(nameof(IgnitionState), state);
        }

        private void OnHoodOpenStateUpdated(bool state)
        {
            SetProperty(nameof(IsHoodOpen), state);
        }

        private void OnTrunkOpenStateUpdated(bool state)
        {
            SetProperty(nameof(IsTrunkOpen), state);
            // OpenTrunk is confirmed on both true and false, so any trunk state message ends a
            // pending OpenTrunk request.
            TryCompleteTcs(ECarExecuteCommand.OpenTrunk);
        }

        /// <summary>
        /// Maps the reported force state to the command it confirms. UnforcedWithCancel then starts
        /// a 30 s timer that sets StateForce back to Forced unless a door opens or CancelReforce
        /// arrives first.
        /// </summary>
        private async void OnForceStateUpdated(EForceState state)
        {
            // A repeat of the stored state returns before any waiter is completed. Example: if
            // StateForce is already Forced, a Forced echo does not confirm a pending Force here.
            if (GetProperty<EForceState>(nameof(StateForce)) == state)
            {
                return;
            }

            // The state is stored before the waiter is completed, so the caller sees the new
            // StateForce when its request finishes.
            SetProperty(nameof(StateForce), state);

            ECarExecuteCommand command;
            switch (state)
            {
                case EForceState.Forced:
                    command = ECarExecuteCommand.Force;
                    break;
                case EForceState.Unforced:
                    command = ECarExecuteCommand.CancelReforce;
                    break;
                case EForceState.UnforcedWithCancel:
                    command = ECarExecuteCommand.Unforce;
                    break;
                default:
                    // An unlisted value throws after StateForce was already stored. No waiter is
                    // completed, and the timer is left as it was.
                    throw new InvalidOperationException("Unknown EForceState item");
            }

            // A plain Unforced echo also confirms a pending Unforce when no CancelReforce is
            // waiting.
            if (!TryCompleteTcs(command) && state == EForceState.Unforced)
            {
                // Example: with only an "Unforce" waiter pending, an Unforced echo finds no
                // CancelReforce key and completes "Unforce" instead.
                TryCompleteTcs(ECarExecuteCommand.Unforce);
            }

            // Any new force state stops the timer of an earlier UnforcedWithCancel.
            _reforceCanelationTokenSource?.Cancel();
            // Only UnforcedWithCancel goes on to close the lock and start a new timer. Every other
            // state ends here.
            if (state != EForceState.UnforcedWithCancel)
            {
                return;
            }

            // CentralLockOpened is set to false locally, with no central lock message and no
            // waiter.
            SetProperty(nameof(CentralLockOpened), false);

            // A new source is made for each UnforcedWithCancel. The previous one was cancelled
            // just above.
            _reforceCanelationTokenSource = new CancellationTokenSource();
            try
            {
                // When the delay ends, StateForce becomes Forced only in this object. Nothing is
                // sent, and no waiter is completed.
                await Task.Delay(AppConstants.REFORCE_TIME, _reforceCanelationTokenSource.Token);
                SetProperty(nameof(StateForce), EForceState.Forced);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void OnDriverDoorOpenStateChanged(bool state)
        {
            SetProperty(nameof(IsDriverDoorOpened), state);
            // Both opening and closing a door cancel the pending return to Forced.
            _reforceCanelationTokenSource?.Cancel();
        }

        private void OnPassengerDoorOpenStateChanged(bool state)
        {
            SetProperty(nameof(IsPassengerDoorOpened), state);
            _reforceCanelationTokenSource?.Cancel();
        }

        /// <summary>
        /// Started completes nothing. Starting completes StartEngine, and Stopped completes
        /// CancelStartEngine, or StopEngine if no cancel is pending.
        /// </summary>
        private void OnEngineStateUpdated(EEngineState state)
        {
            // The state is stored even for Started, which completes no waiter.
            SetProperty(nameof(StateEngine), state);

            if (state == EEngineState.Started)
            {
                return;
            }

            // Every state other than Started and Stopped, such as Starting, confirms StartEngine.
            var command = ECarExecuteCommand.StartEngine;
            if (state == EEngineState.Stopped)
            {
                command = ECarExecuteCommand.CancelStartEngine;
            }

            // Example: a Stopped echo with only a StopEngine request pending finds no
            // CancelStartEngine key and completes StopEngine.
            if (!TryCompleteTcs(command) && state == EEngineState.Stopped)
            {
                TryCompleteTcs(ECarExecuteCommand.StopEngine);
            }
        }

        private void OnEngineBlockStateUpdated(bool state)
        {
            SetProperty(nameof(EngineBlocked), state);
            // The echoed state picks the command it confirms: true completes BlockEngine and false
            // completes UnblockEngine.
            TryCompleteTcs(state ? ECarExecuteCommand.BlockEngine : ECarExecuteCommand.UnblockEngine);
        }

        private void OnStartEngineFailMessageReceived(byte engineErrorCode)
        {
            // A new StartEngineErrorCode object is made from the raw byte for each message.
            SetProperty(nameof(StartEngineErrorCode), new StartEngineErrorCode(engineErrorCode));
        }

        private void OnEnginePreheatingStateUpdated(bool state)
        {
            SetProperty(nameof(EnginePreheating), state);
            // As with the other toggles, the reported state picks which of the two commands is
            // confirmed. A pending request for the opposite state is left waiting.
            TryCompleteTcs(state ? ECarExecuteCommand.EnginePreheatingOn : ECarExecuteCommand.EnginePreheatingOff);
        }

        private void OnAdditionalChannel1StateChanged(bool state)
        {
            SetProperty(nameof(AdditionalChannel_1_On), state);
            // The three additional channels work the same way, each with its own On and Off
            // command keys.
            TryCompleteTcs(state ? ECarExecuteCommand.AdditionalChannel_1_On : ECarExecuteCommand.AdditionalChannel_1_Off);
        }

        private void OnAdditionalChannel2StateChanged(bool state)
        {
            SetProperty(nameof(AdditionalChannel_2_On), state);
            TryCompleteTcs(state ? ECarExecuteCommand.AdditionalChannel_2_On : ECarExecuteCommand.AdditionalChannel_2_Off);
        }

        private void OnAdditionalChannel3StateChanged(bool state)
        {
            SetProperty(nameof(AdditionalChannel_3_On), state);
            TryCompleteTcs(state ? ECarExecuteCommand.AdditionalChannel_3_On : ECarExecuteCommand.AdditionalChannel_3_Off);
        }

        /// <summary>
        /// Vibration follows the panic state. ResumeSystem restarts it after sleep.
        /// </summary>
        private void OnPanicStateChanged(bool state)
        {
            SetProperty(nameof(AlarmOn), state);
            // The waiter is completed before vibration changes.
            TryCompleteTcs(state ? ECarExecuteCommand.AlarmOn : ECarExecuteCommand.AlarmOff);

            if (state)
            {
                // Vibration starts on each true message, and SleepSystem stops it.
                _vibrationService.StartVibrate();
            }
            else
            {
                _vibrationService.StopVibrate();
            }
        }

        private void OnServiceModeStateChanged(bool state)
        {
            SetProperty(nameof(ServiceModeOn), state);
            // The reported mode picks ServiceModeOn or ServiceModeOff to confirm.
            TryCompleteTcs(state ? ECarExecuteCommand.ServiceModeOn : ECarExecuteCommand.ServiceModeOff);
        }

        private void OnAnjStateChanged(bool state)
        {
            SetProperty(nameof(AHJOn), state);
            TryCompleteTcs(state ? ECarExecuteCommand.AHJOn : ECarExecuteCommand.AHJOff);
        }

        private void OnHeadlightsStateChanged(bool state)
        {
            // Headlight changes only update the property, since no command waits on them.
            SetProperty(nameof(IsHeadlightTurnedOn), state);
        }

        private void OnCurrencyChanged(string currency)
        {
            SetProperty(nameof(Currency), currency);
        }

        /// <summary>
        /// Turning turbo timer mode on implies a forced state and confirms a pending Force.
        /// </summary>
        private void OnTurboTimerModeStateUpdated(bool state)
        {
            SetProperty(nameof(TurboTimerMode), state);
            if (state)
            {
                // Setting StateForce here skips OnForceStateUpdated. A later Forced echo then
                // equals the stored state and returns early.
                SetProperty(nameof(StateForce), EForceState.Forced);
                TryCompleteTcs(ECarExecuteCommand.Force);
            }
        }

        /// <summary>
        /// Turning ignition support mode on confirms a pending StopEngine.
        /// </summary>
        private void OnIgnitionSupportModeStateUpdated(bool state)
        {
            SetProperty(nameof(IgnitionSupportMode), state);
            if (state)
            {
                // Only the switch to true confirms StopEngine. Turning the mode off completes
                // nothing.
                TryCompleteTcs(ECarExecuteCommand.StopEngine);
            }
        }

        /// <summary>
        /// When the car link drops, every pending waiter fails with CAR_DISCONNECTED
        /// instead of waiting for the 20 s timeout.
        /// </summary>
        private void OnCarConnectionStateChanged(bool state)
        {
            // Only a lost link is handled, and a restored link changes nothing here.
            if (state)
            {
                return;
            }

            foreach (var tcs in SERVER_TASKS_COMPLETERS.Values)
            {
                // TrySetResult leaves waiters that Disconnect already cancelled unchanged. The
                // others finish with CAR_DISCONNECTED, which SendMessageToServer reports as an
                // error.
                tcs.TrySetResult(AppConstants.ServerErrorCodes.CAR_DISCONNECTED);
            }

            // All keys are freed at once, so requests that failed this way do not block later
            // ones.
            SERVER_TASKS_COMPLETERS.Clear();
        }

        private void OnIsBatteryLowStateUpdated(bool state)
        {
            SetProperty(nameof(IsBatteryDischarged), state);
        }

        private void OnCallNotificationSettingsUpdated(CallNotificationSettings notificationCallSettings)
        {
            SetProperty(nameof(NotificationCall), notificationCallSettings);
            // The key NOTIFICAT_CALL is one of the four that SendNotificationSettingsAsync waits
            // on.
            TryCompleteTcs("NOTIFICAT_CALL");
        }

        private void OnSmsNotificationSettingsUpdated(SmsNotificationSettings notificationSmsSettings)
        {
            SetProperty(nameof(NotificationSMS), notificationSmsSettings);
            TryCompleteTcs("NOTIFICAT_SMS");
        }

        private void OnDisarmingNotifyCallDelayUpdated(byte? disarmingNotifyCallDelay)
        {
            SetProperty(nameof(NotificationAlertDisarm), disarmingNotifyCallDelay);
            // The value may be null and is stored as received. The key is still confirmed.
            TryCompleteTcs("ALERT_DISARM");
        }

        private void OnLowBalanceNotifyValueUpdated(ushort? lowBalanceNotifyValue)
        {
            SetProperty(nameof(NotificationAlertCriticalBalance), lowBalanceNotifyValue);
            TryCompleteTcs("ALERT_CRITIC_BALANCE");
        }

        private void OnEngineWorkDurationUpdated(EngineWorkDuration val)
        {
            // The value is stored under the key EngineWorkDuration, and ENGTIME is confirmed for
            // SendAutomaticEngineStartSettingsAsync.
            SetProperty(nameof(EngineWorkDuration), val);
            TryCompleteTcs("ENGTIME");
        }

        private void OnWarmUpAutorunSettingsUpdated(EngineRunRangedSetting val)
        {
            SetProperty(nameof(EngineWarmUp), val);
            // AUTOSTART1, AUTOSTART2 and AUTOSTART3 map to warm-up, salon cooling and battery
            // charge in that order.
            TryCompleteTcs("AUTOSTART1");
        }

        private void OnSaloonCoolingAutorunSettingsUpdated(EngineRunRangedSetting val)
        {
            SetProperty(nameof(SalonCooling), val);
            TryCompleteTcs("AUTOSTART2");
        }

        private void OnBatteryChargeAutorunSettingsUpdated(EngineRunRangedSetting val)
        {
            SetProperty(nameof(BatteryCharge), val);
            TryCompleteTcs("AUTOSTART3");
        }

        private void OnAutorunScheduleUpdated(IList<AutorunEngineScheduleItem> schedule)
        {
            SetProperty(nameof(ScheduledList), schedule);
            // RASPSTART is the schedule key, the last of the five autorun settings confirmations.
            TryCompleteTcs("RASPSTART");
        }

        private void OnAvailableSysFunctionMessageReceived(EAvailableSysFunction availableSysFunction)
        {
            // The available function flags are stored as received, with no waiter.
            SetProperty(nameof(AvailableSysFunction), availableSysFunction);
        }

        private bool TryCompleteTcs(ECarExecuteCommand command)
        {
            // The enum name is the key, the same string ExecuteCommandAsync uses as commandKey.
            return TryCompleteTcs(command.ToString());
        }

        /// <summary>
        /// Completes the pending waiter for tcsKey with 0 and drops it. It returns false when
        /// nothing waits, so callers can fall back to another key.
        /// </summary>
        private bool TryCompleteTcs(string tcsKey)
        {
            // Nothing happens when no request waits on this key, as with echoes that come from the
            // car itself.
            if (!SERVER_TASKS_COMPLETERS.TryGetValue(tcsKey, out var tcs))
            {
                return false;
            }

            // TrySetResult is used because the task may already have been cancelled by Disconnect.
            tcs.TrySetResult(AppConstants.ALL_OK);
            // Removing the key frees it, so the next request with the same name is not rejected as
            // already executing.
            SERVER_TASKS_COMPLETERS.Remove(tcsKey);
            return true;
        }
    }
}
