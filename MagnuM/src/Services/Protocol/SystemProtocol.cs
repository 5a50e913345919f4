/*
 * Connects the app to a server that relays a vehicle system, runs a keyed handshake, sends
 * commands and settings, and turns server messages into events. ConnectAsync opens the transport
 * and then waits on a TaskCompletionSource that the handshake handlers complete: RDY, CONNECT and
 * MODEL on success, or the error replies and a timed check on failure. Every message except a few
 * plain ones is encrypted with Key, whose three parts change as _serverConnectionState advances,
 * so sending and receiving follow the same state order. Incoming text is decrypted, moved to the
 * main thread, split into a command and a parameter, and dispatched to a parser that raises one or
 * more events. While connected, a timer pings the server and reconnects when the transport has
 * dropped.
 */
namespace MagnuM.Services.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Timers;
    using DeviceInfo;
    using Crypto;
    using DataTransfering;
    using Extensions;
    using Enums;
    using MagnuM.Objects;
    using Services.Protocol.Objects;
    using Models.Notifications;
    using Models;
    using Models.AutomaticEngineStart;
    using Microsoft.AppCenter.Crashes;
    using Xamarin.Forms;
    using Helpers;
    using Newtonsoft.Json;
    using TK.CustomMap;
    using MagnuM.ProjConstants;

    /// <summary>
    /// Protocol for Magnum 8.1 System.
    /// </summary>
    public class SystemProtocol : ISystemProtocol
    {
        /// <summary>
        /// The three default key parts feed Key until the handshake replaces them: the first until
        /// the state reaches Connected, the second until ConnectionAccepted, and the third until an
        /// RDY message supplies a new one.
        /// </summary>
        const string FIRST_KEY_PART = "123456";
        const string SECOND_KEY_PART = "7890A";
        const string THIRD_KEY_PART = "BCDEF";

        /// <summary>
        /// REGISTERTIMEOUT handling retries the transport while _tryConnectingCounter is below this
        /// value, so the fourth timeout in a row ends the attempt with ConnectionTimeout.
        /// </summary>
        const byte MAX_RECONNECT_COUNT = 3;

        /// <summary>
        /// Old-system sensor levels travel as single characters whose code is this value minus a
        /// step of 0 to 31; ParseSensorsLevelMessage and GetSensorsLevelString both apply it.
        /// </summary>
        const ushort SENSOR_CONSTANT = 79;

        /// <summary>
        /// Distance settings are kept in kilometres in the app and exchanged in metres in messages,
        /// so 1.5 becomes 1500.
        /// </summary>
        const UInt16 METERS_IN_KILOMETER = 1000;

        /// <summary>
        /// Outgoing messages join name and value with '=' when translable is true and with ':'
        /// otherwise; incoming messages also accept '#'.
        /// </summary>
        const char TRANSLABLE_MESSAGE_SEPARATOR = '=';
        const char NO_TRANSLABLE_MESSAGE_SEPARATOR = ':';
        const char DIRECT_MESSAGE_SEPARATOR = '#';

        /// <summary>
        /// ENGTIME, AUTOSTARTn and RASPSTART separate their fields with a comma, which is why the
        /// numbers inside them are written in invariant culture, where the decimal point is '.'.
        /// </summary>
        const string SETTINGS_SEPARATOR = ",";

        /// <summary>
        /// Set to false after the first GPS message of this instance and never reset, so only the
        /// very first position skips LastUpdateCarPositionUpdated, even across reconnects.
        /// </summary>
        bool _isFirstGpsUpdate = true;

        /// <summary>
        /// Replies the server sends as plain text; OnDataTranferMessageRecived passes them on
        /// without decrypting. PONG has no case in RecognizeServerResponse, so it reaches the
        /// default branch and sets _unknownMessageReceived.
        /// </summary>
        readonly static ISet<string> NO_CRYPTED_MESSAGES = new HashSet<string>
        {
            "NOCLIENT",
            "SECURE",
            "PONG"
        };

        readonly static char[] SEPARATORS = { TRANSLABLE_MESSAGE_SEPARATOR, NO_TRANSLABLE_MESSAGE_SEPARATOR, DIRECT_MESSAGE_SEPARATOR };

        /// <summary>
        /// Step ranges for converting old-system sensor percentages to and from level characters: 0
        /// to 31 when the model can start the engine, otherwise 0 to 30, with the hit sensor using
        /// the separate main and warning ranges below.
        /// </summary>
        readonly static OldSensorSensetivityRanges ENGINE_ENABLED_SENSETIVITY_RANGES = new OldSensorSensetivityRanges(0, 31);

        readonly static OldSensorSensetivityRanges WITHOUT_ENGINE_COMMON_SENSETIVITY_RANGES = new OldSensorSensetivityRanges(0, 30);

        readonly static OldSensorSensetivityRanges WITHOUT_ENGINE_KIK_SENSOR_MAIN_ZONE_SENSETIVITY_RANGES = new OldSensorSensetivityRanges(-2, 18);

        readonly static OldSensorSensetivityRanges WITHOUT_ENGINE_KIK_SENSOR_WARNING_ZONE_SENSETIVITY_RANGES = new OldSensorSensetivityRanges(6, 26);

        /// <summary>
        /// Maps week days to the digit used in RASPSTART records, Monday '1' to Sunday '7'. It is
        /// used in both directions, and First throws if a day or digit has no entry.
        /// </summary>
        readonly static Tuple<DayOfWeek, char>[] RASPSTART_DAY_MAPPING = new Tuple<DayOfWeek, char>[]
        {
            new Tuple<DayOfWeek, char>(DayOfWeek.Monday, '1'),
            new Tuple<DayOfWeek, char>(DayOfWeek.Tuesday, '2'),
            new Tuple<DayOfWeek, char>(DayOfWeek.Wednesday, '3'),
            new Tuple<DayOfWeek, char>(DayOfWeek.Thursday, '4'),
            new Tuple<DayOfWeek, char>(DayOfWeek.Friday, '5'),
            new Tuple<DayOfWeek, char>(DayOfWeek.Saturday, '6'),
            new Tuple<DayOfWeek, char>(DayOfWeek.Sunday, '7')
        };

        IList<DayOfWeek> PROTOCOL_WEEK_DAYS = new List<DayOfWeek>()
        {
            DayOfWeek.Monday,
            DayOfWeek.Tuesday,
            DayOfWeek.Wednesday,
            DayOfWeek.Thursday,
            DayOfWeek.Friday,
            DayOfWeek.Saturday,
            DayOfWeek.Sunday
        };

        /// <summary>
        /// Captures the command as the leading run of letters, digits, underscores and NUL
        /// characters, skips one optional separator from SEPARATORS, and takes the rest as the
        /// parameter. Because the command group is greedy and the separator optional, "TEMP85"
        /// parses as command "TEMP85" with an empty parameter.
        /// </summary>
        readonly static Regex MESSAGE_PARSE_REGEX = new Regex("^([_a-zA-Z0-9\x00]+)[" + string.Join(string.Empty, SEPARATORS) + "]?(.*?)$");

        /// <summary>
        /// Accepts a number with at most one '.' or ',' and an optional unit of %, l or L, such as
        /// "45.5%" or "30l"; ParseFuelMessage ignores any other text.
        /// </summary>
        readonly static Regex FUEL_REGEX = new Regex(@"^(\d+[.,]?\d*)([%lL]?)$");

        /// <summary>
        /// Currency text must be one to five characters, none of them a minus sign, digit,
        /// whitespace or one of ! . , ; : _, so "USD" passes while "12" or an empty string does
        /// not.
        /// </summary>
        readonly static Regex CRNCY_REGEX = new Regex(@"^[^-\d\s!.,;:_]{1,5}$");

        /// <summary>
        /// Matches one RASPSTART record "D.hhmm.T", such as "1.0730.2"; the unescaped dots match
        /// any character, and the day and the type are single digits.
        /// </summary>
        readonly static Regex RASPSTART_REGEX = new Regex(@"^(\d).(\d{2})(\d{2}).(\d)$");

        // Just a wrapper around old sensors settings
        struct OldSensorSensetivityRanges
        {
            public int Start { get; private set; }
            public int Stop { get; private set; }

            public OldSensorSensetivityRanges(int start, int stop)
            {
                Start = start;
                Stop = stop;
            }
        }

        /// <summary>
        /// Events are raised from the parsers below, which run on the main thread through
        /// RecognizeServerResponseOnMainThread. For the nullable ones, null means the car reported
        /// "n/a" or the value could not be read.
        /// </summary>
        public event Action<EModelSystem, string> ModelReceived;
        public event Action<double> BalanceUpdated;
        public event Action<double?> CarVoltageUpdated;
        public event Action<double?> EngineTemperatureUpdated;
        public event Action<double?> InCarTemperatureUpdated;
        public event Action<Position> CarPositionUpdated;
        public event Action<DateTime> LastUpdateCarPositionUpdated;
        public event Action<FuelValueModel> FuelValueUpdated;
        public event Action<ushort?> GsmSignalLevelUpdated;
        public event Action<ushort?> GpsSignalLevelUpdated;
        public event Action<IEnumerable<HistoryModel>> HistoryListUpdated;
        public event Action<IEnumerable<HistoryModel>> ExtendedHistoryListUpdated;
        public event Action<DateTime> LastCarPingTimeUpdated;
        public event Action<IDictionary<ECarSensorType, SensorState>> SensorsListUpdated;
        public event Action<IDictionary<ECarSensorType, SensorLevel>> SensorsLevelsListUpdated;
        public event Action<ECarSensorType, double> WarningZoneUpdated;
        public event Action<ECarSensorType, double> MainZoneUpdated;
        public event Action<ECarSensorType, double> EngineZoneUpdated;
        public event Action<string, byte> PhoneVoiceNotificationUpdated;
        public event Action<string, byte> PhoneSmsNotificationUpdated;
        public event Action<string, byte> PhoneCustomerServiceUpdated;
        public event Action<string> PhoneGSMChanelNotificationUpdated;
        public event Action<bool> IgnitionStateUpdated;
        public event Action<bool> EnginePreheatingStateUpdated;
        public event Action<bool> HoodOpenStateUpdated;
        public event Action<bool> TrunkOpenStateUpdated;
        public event Action<EForceState> ForceStateUpdated;
        public event Action<bool> DriverDoorOpenStateChanged;
        public event Action<bool> PassengerDoorOpenStateChanged;
        public event Action<EEngineState> EngineStateUpdated;
        public event Action<bool> EngineBlockStateUpdated;
        public event Action<byte> StartEngineFailMessageReceived;
        public event Action<bool> AdditionalChannel1StateChanged;
        public event Action<bool> AdditionalChannel2StateChanged;
        public event Action<bool> AdditionalChannel3StateChanged;
        public event Action<bool> PanicStateChanged;
        public event Action<bool> ServiceModeStateChanged;
        public event Action<bool> AnjStateChanged;
        public event Action<bool> HeadlightsStateChanged;
        public event Action<bool> TurboTimerModeStateUpdated;
        public event Action<bool> IgnitionSupportModeStateUpdated;
        public event Action<bool> CarConnectionStateChanged;
        public event Action<EAvailableSysFunction> AvailableSysFunctionMessageReceived;
        public event Action<string> CurrencyChanged;
        public event Action<CallNotificationSettings> CallNotificationSettingsUpdated;
        public event Action<SmsNotificationSettings> SmsNotificationSettingsUpdated;
        public event Action<byte?> DisarmingNotifyCallDelayUpdated;
        public event Action<ushort?> LowBalanceNotifyValueUpdated;
        public event Action<EngineWorkDuration> EngineWorkDurationUpdated;
        public event Action<EngineRunRangedSetting> WarmUpAutorunSettingsUpdated;
        public event Action<EngineRunRangedSetting> SaloonCoolingAutorunSettingsUpdated;
        public event Action<EngineRunRangedSetting> BatteryChargeAutorunSettingsUpdated;
        public event Action<IList<AutorunEngineScheduleItem>> AutorunScheduleUpdated; 

        /// <summary>
        /// Supplies manufacturer, model and OS version for the ID message built in
        /// GenerateApplicationId.
        /// </summary>
        readonly IDeviceInfoProviderService _deviceInfoProviderService;

        /// <summary>
        /// Created by StartPing and disposed and set to null by StopPing, so at most one ping timer
        /// exists.
        /// </summary>
        Timer _pingTimer;

        /// <summary>
        /// Resolved anew on each ConnectAsync and disposed by Disconnect; every send and every
        /// encrypted receive goes through it with the current Key.
        /// </summary>
        ICryptoService _cryptoService = null;

        /// <summary>
        /// Connection details passed to ConnectAsync and kept for ReconnectAsync. Handlers write
        /// GUID, RegistrationKey and Phone into it, and its SecretKey and RegistrationKey become
        /// key parts.
        /// </summary>
        CarInfo _carInfo = null;
        /// <summary>
        /// PIN sent as CODE during authentication and reused by ReconnectAsync.
        /// </summary>
        string _pinCode = null;
        /// <summary>
        /// Transport. It is null before ConnectAsync and after Disconnect, which is why StartPing,
        /// StopPing and the retry paths use ?. on it.
        /// </summary>
        IDataTransferService _dataTranfer = null;
        /// <summary>
        /// Protocol progress. Key picks its parts from it, and ConnectAsync, Disconnect and the
        /// handshake handlers move it forward or back.
        /// </summary>
        EServerConnectionState _serverConnectionState;
        ECarConnectionState _carConnectionState;

        /// <summary>
        /// Third key part. RDY replaces it with the server's value, and each restart of the
        /// handshake resets it to the default.
        /// </summary>
        string _thirdKeyPart = THIRD_KEY_PART;
        /// <summary>
        /// Counts transport retries after REGISTERTIMEOUT. It is reset only when the limit is
        /// reached, so retries used in one connection attempt carry into later ones.
        /// </summary>
        int _tryConnectingCounter;

        /// <summary>
        /// Completed by the first handler that decides an attempt's outcome; TrySetResult ignores
        /// later calls. ConnectAsync awaits it and sets it back to null afterwards.
        /// </summary>
        TaskCompletionSource<EServerConnectionResult> _connectionTcs;

        /// <summary>
        /// Flags gathered between CONNECT and the timed check; CheckConnectionState reads them to
        /// choose a failure result.
        /// </summary>
        bool _modelReceived, _unknownMessageReceived, _noClientReceived, _wrongCodeReceived;

        /// <summary>
        /// Set by a recognised MODEL message. Until then it holds the enum's default value, which
        /// SendSensors and the sensor parsers still consult.
        /// </summary>
        EModelSystem _model;

        public SystemProtocol()
        {
            // Only the device info service is resolved here; the crypto service and the transport
            // are resolved on each ConnectAsync.
            _deviceInfoProviderService = App.Resolve<IDeviceInfoProviderService>();
        }

        /// <summary>
        /// Built anew on every read from the current state, so a message is encrypted or decrypted
        /// with the parts valid at that moment. Each part is padded with '%' to 6, 5 and 5
        /// characters, and a longer part is kept whole. The &lt;= test relies on the numeric order
        /// of EServerConnectionState.
        /// </summary>
        string Key
        {
            get
            {
                string firstKeyPart = FIRST_KEY_PART;
                if (EServerConnectionState.Connected == _serverConnectionState)
                {
                    firstKeyPart = _carInfo.SecretKey;
                }

                string secondKeyPart = SECOND_KEY_PART;
                if (EServerConnectionState.ConnectionAccepted <= _serverConnectionState)
                {
                    secondKeyPart = _carInfo.RegistrationKey;
                }

                // For example, a two-character registration key "AB" contributes "AB%%%".
                return Increase(firstKeyPart, 6) + Increase(secondKeyPart, 5) + Increase(_thirdKeyPart, 5);
            }
        }

        #region SystemProtocol Members

        /// <summary>
        /// Reports the car link that the server reports through CLIENT and NOCLIENT;
        /// HandleConnectMessage also sets it to Connected.
        /// </summary>
        public bool CarConnectionEstablished => ECarConnectionState.Connected == _carConnectionState;

        /// <summary>
        /// True once HandleConnectMessage has sent CODE and IMEI, which is before MODEL confirms
        /// the system; PingInternal, ExecuteCommand and SendSensors depend on it.
        /// </summary>
        public bool ServerConnectionWasEstablished => (EServerConnectionState.Connected == _serverConnectionState);

        /// <summary>
        /// Checks only the transport. It can be false while the protocol state is still Connected,
        /// which is how PingInternal detects a dropped link.
        /// </summary>
        public bool IsServerConnectionWorking => (null != _dataTranfer) && (true == _dataTranfer.Connected);

        /// <summary>
        /// Returns at once when already connected, or joins a running attempt by awaiting its
        /// TaskCompletionSource. Otherwise it resets the state, resolves a fresh crypto service and
        /// transport, subscribes to incoming messages and opens the socket; the message handlers
        /// then supply the result.
        /// </summary>
        public async Task<EServerConnectionResult> ConnectAsync(CarInfo carInfo, string pinCode)
        {
            if (ServerConnectionWasEstablished)
            {
                return EServerConnectionResult.ConnectionSuccessfull;
            }

            // A second caller during an attempt receives the same result; the first caller clears
            // _connectionTcs when it finishes.
            if (EServerConnectionState.Disconnected != _serverConnectionState && null != _connectionTcs)
            {
                return await _connectionTcs.Task;
            }

            _connectionTcs = new TaskCompletionSource<EServerConnectionResult>();

            _carConnectionState = ECarConnectionState.Connecting;
            _serverConnectionState = EServerConnectionState.ConnectionProcessStarted;

            // The handshake always starts with the default third key part, since an earlier
            // attempt may have replaced it with an RDY value.
            _thirdKeyPart = THIRD_KEY_PART;

            _carInfo = carInfo;
            _pinCode = pinCode;

            // A new crypto service and transport are needed per attempt because Disconnect
            // disposes and drops the previous ones.
            _cryptoService = App.Resolve<ICryptoService>();
        
            _dataTranfer = App.Resolve<IDataTransferService>();
            // The handler is attached before the socket opens, so replies that arrive right after
            // connecting reach RecognizeServerResponse.
            _dataTranfer.MessageRecived += OnDataTranferMessageRecived;

            // Falls back to a built-in host when the car record has no address.
            string serverAddress = "server.telematics.example";
            if (!string.IsNullOrWhiteSpace(_carInfo.ServerAddress))
            {
                serverAddress = _carInfo.ServerAddress;
            }


            try
            {
                // If the socket cannot be opened, Disconnect puts the state back to Disconnected
                // so that a later call starts a fresh attempt, and the exception reaches the
                // caller without _connectionTcs being completed.
                await _dataTranfer.ConnectAsync(serverAddress, AppConstants.MAGNUM_M8_PORT);
            }
            catch (Exception)
            {
                Disconnect();
                throw;
            }

            // Waits for RDY, CONNECT and MODEL or for an error reply; after an authenticating
            // CONNECT, CheckConnectionState ends the wait with a failure if MODEL does not arrive
            // within AUTH_LIMITATION_TIMEOUT.
            var result = await _connectionTcs.Task;

            _connectionTcs = null;

            return result;
        }

        /// <summary>
        /// Tears down in order: stop pinging and listening, mark both links down, unsubscribe and
        /// close the transport, then dispose the crypto service. Handlers that end an attempt call
        /// this before TrySetResult; it leaves _connectionTcs alone, so that call still reaches
        /// ConnectAsync.
        /// </summary>
        public void Disconnect()
        {
            // Returning early keeps a second call from touching the transport and crypto service
            // that the first call already set to null.
            if (EServerConnectionState.Disconnected == _serverConnectionState)
            {
                // Already disconnected
                return;
            }

            StopPing();

            _carConnectionState = ECarConnectionState.Disconnected;
            _serverConnectionState = EServerConnectionState.Disconnected;

            _dataTranfer.MessageRecived -= OnDataTranferMessageRecived;
            _dataTranfer.Disconnect();

            _cryptoService.Dispose();

            _dataTranfer = null;
            _cryptoService = null;
        }

        /// <summary>
        /// Only reconnects a protocol that had reached Connected; it reruns the whole handshake
        /// with the stored car info and PIN.
        /// </summary>
        public Task ReconnectAsync()
        {
            if (!ServerConnectionWasEstablished)
            {
                return Task.CompletedTask;
            }

            Disconnect();

            return ConnectAsync(_carInfo, _pinCode);
        }

        /// <summary>
        /// Requires the Connected state. SendCommand maps the command to its wire form and throws
        /// for commands it does not know.
        /// </summary>
        public void ExecuteCommand(ECarExecuteCommand command, string parameter = null)
        {
            if (!ServerConnectionWasEstablished)
            {
                throw new InvalidOperationException("Prococol is disconnected now");
            }

            SendCommand(_carInfo, command, parameter);
        }

        /// <summary>
        /// Always sends the on/off string first, then the levels in the form the model expects: one
        /// packed SENSLEVS string for old systems, or separate main, warning and engine messages
        /// per sensor otherwise. Each First call throws InvalidOperationException when the list
        /// lacks that sensor type.
        /// </summary>
        public void SendSensors(IEnumerable<Sensor> sensors)
        {
            if (!ServerConnectionWasEstablished)
            {
                throw new InvalidOperationException("Prococol is disconnected now");
            }

            SendMessage("SENSORS", GetSensorsStateString(sensors), true);

            if (_model.IsOldSystem())
            {
                SendMessage("SENSLEVS", GetSensorsLevelString(sensors), true);
            }
            else
            {
                SendSensorLevels(ECarSensorType.Hit, sensors, "SENS_SHOCK_M", "SENS_SHOCK_W", "SENS_SHOCK_E");
                SendSensorLevels(ECarSensorType.Incline, sensors, "SENS_TILT_M", "SENS_TILT_W", "SENS_TILT_E");
                SendSensorLevels(ECarSensorType.Dimension, sensors, "SENS_SPACE_M", "SENS_SPACE_W", "SENS_SPACE_E");

                if (_model.NewGpsSensorEnabled())
                {
                    var motionSensor = sensors.First(s => ECarSensorType.Motion == s.Type);

                    // The motion sensor's main zone is kept in kilometres, so 1.25 is sent as
                    // DISTANCE=1250.
                    SendMessage("DISTANCE", Round(motionSensor.MainZoneValue * METERS_IN_KILOMETER), true);
                }
            }
        }

        /// <summary>
        /// Sends the engine run time, the three autorun threshold settings and the weekly schedule
        /// as separate '=' messages, in that order.
        /// </summary>
        public void SendAutomaticEngineStartSettings(EngineWorkDuration eWorkDuration, EngineRunRangedSetting eWarmUpAutorunSetting, EngineRunRangedSetting eSalonCoolingAutorunSetting, EngineRunRangedSetting eBatteryChargeAutorunSetting, IList<AutorunEngineScheduleItem> eAutorunSchedule)
        {
            // ENGTIME is "flag,value", built from the extension ToChar and the duration;
            // ParseEngtimeMessage reads the same layout.
            SendMessage("ENGTIME", string.Join(SETTINGS_SEPARATOR, new object[] { eWorkDuration.EngineWorkDurationOn.ToChar(), eWorkDuration.EngineWorkDurationValue }), true);

            IDictionary<string, EngineRunRangedSetting> autorunSettings = new Dictionary<string, EngineRunRangedSetting>()
            {
                {"AUTOSTART1", eWarmUpAutorunSetting},
                {"AUTOSTART2", eSalonCoolingAutorunSetting},
                {"AUTOSTART3", eBatteryChargeAutorunSetting}
            };

            // Each AUTOSTARTn value is "on-flag,on-value,off-flag,off-value". The values are
            // rounded to one decimal away from zero in invariant culture, so -5.25 is sent as
            // "-5.3".
            foreach (KeyValuePair<string, EngineRunRangedSetting> autorunPair in autorunSettings)
            {
                var eSetting = autorunPair.Value;

                SendMessage(autorunPair.Key, string.Join(SETTINGS_SEPARATOR, new object[]
                {
                    eSetting.IsOnRangeActive.ToChar(),
                    Math.Round(eSetting.OnRangeValue, 1, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture),
                    eSetting.IsOffRangeActive.ToChar(),
                    Math.Round(eSetting.OffRangeValue, 1, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture),
                }), true);
            }

            // A null schedule is sent as an empty RASPSTART value, which ParseRaspstartMessage
            // turns into an empty list.
            if (eAutorunSchedule == null)
            {
                SendMessage("RASPSTART", string.Empty, true);
            }
            else
            {
                // Each item becomes "day.hhmm.type", joined with commas; Monday at 07:30 with type
                // 2 gives "1.0730.2". "hhmm" drops whole days of the TimeSpan, and the type has to
                // be a single digit for RASPSTART_REGEX to read it back.
                SendMessage("RASPSTART", string.Join(
                                    SETTINGS_SEPARATOR, eAutorunSchedule.Select(item => string.Join(".", new object[]
                            {
                                RASPSTART_DAY_MAPPING.First(t => t.Item1 == item.WeekDay).Item2,
                                item.StartTime.ToString("hhmm"),
                                ((int)item.AutorunType)
                            }
                                    ))), true);
            }
        }

        /// <summary>
        /// Sends the call and SMS notification flags and two thresholds. The flag order must match
        /// the positions read by ParseNotificationCallMessage (four flags) and
        /// ParseNotificationSmsMessage (six flags).
        /// </summary>
        public void SendNotificationSettings(CallNotificationSettings callNotificationSettings, byte disarmingNotifyCallDelay, SmsNotificationSettings smsNotificationSettings, ushort lowBalanceNotifyValue)
        {
            SendMessage("NOTIFICAT_CALL", string.Format("{0}{1}{2}{3}",
                                callNotificationSettings.WhenAlarm.ToChar(),
                                callNotificationSettings.WhenCarUnforced.ToChar(),
                                callNotificationSettings.WhenBatteryDischarged.ToChar(),
                                callNotificationSettings.WhenSensorsTriggered.ToChar()), true);

            SendMessage("ALERT_DISARM", disarmingNotifyCallDelay, true);

            SendMessage("NOTIFICAT_SMS", string.Format("{0}{1}{2}{3}{4}{5}",
                                smsNotificationSettings.WhenAlarm.ToChar(),
                                smsNotificationSettings.WhenCarUnforced.ToChar(),
                                smsNotificationSettings.WhenBatteryDischarged.ToChar(),
                                smsNotificationSettings.WhenLowCashBalance.ToChar(),
                                smsNotificationSettings.WhenEngineAutorunOccured.ToChar(),
                                smsNotificationSettings.WhenSensorsTriggered.ToChar()), true);

            SendMessage("ALERT_CRITIC_BALANCE", lowBalanceNotifyValue, true);
        }

        /// <summary>
        /// Doesn't care about old or new system
        /// because keys are the same in both cases
        /// </summary>
        private void SendSensorLevels(ECarSensorType sensorType, IEnumerable<Sensor> sensors, string mainZone, string warningZone, string engineZone)
        {
            // Throws InvalidOperationException if the list has no sensor of this type; Round
            // rounds each zone value before sending.
            var sensor = sensors.First(s => sensorType == s.Type);

            SendMessage(mainZone, Round(sensor.MainZoneValue), true);
            SendMessage(warningZone, Round(sensor.WarningZoneValue), true);
            SendMessage(engineZone, Round(sensor.EngineTurnOnValue), true);
        }

        /// <summary>
        /// Starts listening on the transport on every call but creates the timer only once.
        /// AutoReset makes it fire every PING_CONNECTION_INTERVAL milliseconds, on a thread-pool
        /// thread because no synchronizing object is set.
        /// </summary>
        public void StartPing()
        {
            _dataTranfer?.StartListen();

            if (null != _pingTimer)
            {
                return;
            }

            _pingTimer = new Timer(AppConstants.PING_CONNECTION_INTERVAL)
            {
                AutoReset = true
            };

            _pingTimer.Elapsed += OnPingTimerTriggered;

            _pingTimer.Start();
        }

        /// <summary>
        /// Stops listening, then stops and disposes the timer and sets it to null, so a later
        /// StartPing creates a new one. Disconnect calls this first.
        /// </summary>
        public void StopPing()
        {
            _dataTranfer?.StopListen();

            if (null == _pingTimer)
            {
                return;
            }

            _pingTimer.Stop();
            _pingTimer.Elapsed -= OnPingTimerTriggered;
            _pingTimer.Dispose();
            _pingTimer = null;
        }

        /// <summary>
        /// Runs one ping outside the timer; PingInternal's own checks and exception handling apply.
        /// </summary>
        public async void PingImmediatelly()
        {
            await PingInternal();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Elapsed handler; PingInternal does the work and catches the network exceptions itself.
        /// </summary>
        private async void OnPingTimerTriggered(object sender, ElapsedEventArgs e)
        {
            await PingInternal();
            return;
        }

        /// <summary>
        /// Does nothing unless Connected. When the transport has dropped, it runs ReconnectAsync,
        /// which calls Disconnect and so stops this timer; a successful MODEL reply starts pinging
        /// again. PING is sent only if the state is Connected after that. IO, socket and
        /// disposed-object exceptions are dropped.
        /// </summary>
        private async Task PingInternal()
        {
            try
            {
                if (!ServerConnectionWasEstablished)
                {
                    return;
                }

                if (!IsServerConnectionWorking)
                {
                    // Reconnect to the server
                    await ReconnectAsync();
                }

                if (ServerConnectionWasEstablished)
                {
                    SendMessage("PING");
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }

            return;
        }

        private void OnDataTranferMessageRecived(string message)
        {
            // Plain replies are matched after trimming and skip decryption; everything else is
            // decrypted with the Key of the current state, which must match the state the server
            // used for that reply.
            if (NO_CRYPTED_MESSAGES.Contains(message.Trim()))
            {
                // The response is sent unecrypted
                RecognizeServerResponseOnMainThread(message);
                return;
            }

            string response = _cryptoService.DecryptString(message, Key);

            RecognizeServerResponseOnMainThread(response);
        }

        /// <summary>
        /// Fills the command and the parameter from MESSAGE_PARSE_REGEX; text that does not match
        /// leaves both groups empty, so the command falls to the default branch. DeleteEndings then
        /// trims and strips NULs, so "BALANCE=12.5" gives "BALANCE" and "12.5".
        /// </summary>
        private void ParseServerMessage(string message, ref string command, ref string param)
        {
            GroupCollection groups = MESSAGE_PARSE_REGEX.Match(message.Trim()).Groups;

            command = DeleteEndings(groups[1].Value);
            param = DeleteEndings(groups[2].Value);
        }

        /// <summary>
        /// Runs the handler on the main thread, so events fire there and message handlers run one
        /// at a time. Format, argument (including out-of-range Substring arguments) and index
        /// errors from malformed text are reported to App Center with the raw message and dropped;
        /// other exception types are not caught here.
        /// </summary>
        private void RecognizeServerResponseOnMainThread(string serverMessage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    RecognizeServerResponse(serverMessage);
                }
                catch (FormatException e)
                {
                    Crashes.TrackError(e, new Dictionary<string, string>() { { "InvalidMessage", serverMessage } });
                }
                catch (ArgumentException e)
                {
                    Crashes.TrackError(e, new Dictionary<string, string>() { { "InvalidMessage", serverMessage } });
                }
                catch (IndexOutOfRangeException e)
                {
                    Crashes.TrackError(e, new Dictionary<string, string>() { { "InvalidMessage", serverMessage } });
                }
            });
        }

        /// <summary>
        /// Dispatches one parsed message. The handshake replies RDY, REGISTER, CONNECT, SECURE,
        /// REGISTERTIMEOUT, WRONGCODE and MODEL move the connection state and may complete
        /// _connectionTcs; the rest store values or raise events.
        /// </summary>
        private void RecognizeServerResponse(string serverMessage)
        {
            if (string.IsNullOrWhiteSpace(serverMessage))
            {
                return;
            }

            string command = "";
            string param = "";

            ParseServerMessage(serverMessage, ref command, ref param);

            switch (command)
            {
                case "RDY":
                    // RDY carries the new third key part. It is stored before ID is sent, so ID is
                    // encrypted with it. The GUID is created once per CarInfo and reused
                    // afterwards.
                    _thirdKeyPart = param;

                    if (null == _carInfo.GUID)
                    {
                        _carInfo.GUID = Guid.NewGuid().ToString();
                    }

                    // ID uses the ':' separator; a network failure here ends the attempt with
                    // ServerIsUnaccessible.
                    SendMessageWithNetworkExceptionCatch("ID", GenerateApplicationId());
                    break;
                case "REGISTER":
                    // Kept for the next CONNECT, and used as the second key part once the state
                    // reaches ConnectionAccepted.
                    _carInfo.RegistrationKey = param;
                    break;
                case "CONNECT":
                    HandleConnectMessage();
                    break;
                case "SECURE":
                    // SECURE arrives in plain text and ends the attempt with CryptoError.
                    Disconnect();
                    _connectionTcs?.TrySetResult(EServerConnectionResult.CryptoError);
                    break;
                case "REGISTERTIMEOUT":
                    // Timeouts arriving with the counter at 0, 1 and 2 each reconnect the
                    // transport with the default third key part; a fourth, at 3, resets the
                    // counter and fails with ConnectionTimeout. The transport's ReconnectAsync is
                    // not awaited.
                    if (MAX_RECONNECT_COUNT <= _tryConnectingCounter)
                    {
                        _tryConnectingCounter = 0;

                        Disconnect();

                        _connectionTcs?.TrySetResult(EServerConnectionResult.ConnectionTimeout);
                    }
                    else
                    {
                        ++_tryConnectingCounter;

                        _thirdKeyPart = THIRD_KEY_PART;

                        _serverConnectionState = EServerConnectionState.ConnectionProcessStarted;

                        _dataTranfer?.ReconnectAsync();
                    }
                    break;
                case "WRONGCODE":
                    // With this flag set, CheckConnectionState returns early for this attempt.
                    _wrongCodeReceived = true;

                    Disconnect();

                    _connectionTcs?.TrySetResult(EServerConnectionResult.WrongCode);

                    break;
                case "NOCLIENT":
                    // NOCLIENT arrives in plain text. The flag lets CheckConnectionState report
                    // CarNotFound if MODEL never arrives.
                    _noClientReceived = true;

                    UpdateCarConnectionState(ECarConnectionState.Disconnected);
                    break;
                case "CLIENT":
                    UpdateCarConnectionState(ECarConnectionState.Connected);
                    // Connection established, now can send service messages                         
                    break;
                case "STATE":
                    ParseStateMessage(param);
                    break;
                case "SENSORS":
                    ParseSensorsMessage(param);
                    break;
                case "SENSLEVS":
                    ParseSensorsLevelMessage(param);
                    break;
                case "SENS_SHOCK_W":
                    ParseWarningZone(ECarSensorType.Hit, param);
                    break;
                case "SENS_SHOCK_M":
                    ParseMainZone(ECarSensorType.Hit, param);
                    break;
                case "SENS_SHOCK_E":
                    ParseEngineZone(ECarSensorType.Hit, param);
                    break;
                case "SENS_TILT_W":
                    ParseWarningZone(ECarSensorType.Incline, param);
                    break;
                case "SENS_TILT_M":
                    ParseMainZone(ECarSensorType.Incline, param);
                    break;
                case "SENS_TILT_E":
                    ParseEngineZone(ECarSensorType.Incline, param);
                    break;
                case "SENS_SPACE_W":
                    ParseWarningZone(ECarSensorType.Dimension, param);
                    break;
                case "SENS_SPACE_M":
                    ParseMainZone(ECarSensorType.Dimension, param);
                    break;
                case "SENS_SPACE_E":
                    ParseEngineZone(ECarSensorType.Dimension, param);
                    break;
                case "DISTANCE":
                    ParseDistance(param);
                    break;
                case "MODEL":
                    // When an attempt is waiting, a recognised model completes it with success and
                    // starts pinging, while an unrecognised one disconnects and reports
                    // UnknownSystem. A MODEL message outside an attempt only updates _model and
                    // raises ModelReceived.
                    var modelWasReceived = ParseModelMessage(param);
                    if (modelWasReceived)
                    {
                        _modelReceived = true;
                    }

                    if (null != _connectionTcs)
                    {
                        if (modelWasReceived)
                        {
                            _connectionTcs?.TrySetResult(EServerConnectionResult.ConnectionSuccessfull);
                            StartPing();
                        }
                        else
                        {
                            Disconnect();
                            _connectionTcs?.TrySetResult(EServerConnectionResult.UnknownSystem);
                        }
                    }
                    break;
                case "CRNCY":
                    ParseCrncyMessage(param);
                    break;
                case "BALANCE":
                    ParseBalanceMessage(param);
                    break;
                case "TEMP":
                    ParseTempMessage(param);
                    break;
                case "T_OUT":
                    ParseT_OutMessage(param);
                    break;
                case "TGSM":
                    ParseTgsmMessage(param);
                    break;
                case "T_IN":
                    ParseT_InMessage(param);
                    break;
                case "VOUT":
                    ParseVoutMessage(param);
                    break;
                case "V_OUT":
                    ParseV_OutMessage(param);
                    break;
                case "FUEL":
                    ParseFuelMessage(param);
                    break;
                case "GPS":
                    ParseGpsMessage(param);
                    break;
                case "GPS_TS":
                    ParseGpsTsMessage(param);
                    break;
                case "GSM_RSSI":
                    ParseSignalMessage(param, GsmSignalLevelUpdated);
                    break;
                case "GPS_SATS":
                    ParseSignalMessage(param, GpsSignalLevelUpdated);
                    break;
                case "PANIC":
                    ParsePanicMessage(param);
                    break;
                case "TPANIC":
                    ParseTPanicMessage(param);
                    break;
                case "TPING":
                    ParseTPingMessage(param);
                    break;
                case "STARTFAIL":
                    ParseStartFailMessage(param);
                    break;
                case "PHONE":
                    // The car's own number is stored on CarInfo instead of raised; SendCommand
                    // reads it back for SaveCarPhone.
                    _carInfo.Phone = param;
                    break;
                case "PHONE0":
                    // PHONE0 to PHONE9 mirror the names used in SendCommand: PHONE0 raises the GSM
                    // channel event, while PHONE1-3, PHONE4-6 and PHONE7-9 raise the voice, SMS
                    // and service events with slots 0 to 2.
                    PhoneGSMChanelNotificationUpdated?.Invoke(param.Trim());
                    break;
                case "PHONE1":
                    PhoneVoiceNotificationUpdated?.Invoke(param.Trim(), 0);
                    break;
                case "PHONE2":
                    PhoneVoiceNotificationUpdated?.Invoke(param.Trim(), 1);
                    break;
                case "PHONE3":
                    PhoneVoiceNotificationUpdated?.Invoke(param.Trim(), 2);
                    break;
                case "PHONE4":
                    PhoneSmsNotificationUpdated?.Invoke(param.Trim(), 0);
                    break;
                case "PHONE5":
                    PhoneSmsNotificationUpdated?.Invoke(param.Trim(), 1);
                    break;
                case "PHONE6":
                    PhoneSmsNotificationUpdated?.Invoke(param.Trim(), 2);
                    break;
                case "PHONE7":
                    PhoneCustomerServiceUpdated?.Invoke(param.Trim(), 0);
                    break;
                case "PHONE8":
                    PhoneCustomerServiceUpdated?.Invoke(param.Trim(), 1);
                    break;
                case "PHONE9":
                    PhoneCustomerServiceUpdated?.Invoke(param.Trim(), 2);
                    break;
                case "AVFUNCT":
                    ParseAvailableSysFunctionMessage(param);
                    break;
                case "NOTIFICAT_CALL":
                    ParseNotificationCallMessage(param);
                    break;
                case "NOTIFICAT_SMS":
                    ParseNotificationSmsMessage(param);
                    break;
                case "ALERT_DISARM":
                    ParseAlertDisarmMessage(param);
                    break;
                case "ALERT_CRITIC_BALANCE":
                    ParseAlertCriticBalanceMessage(param);
                    break;
                case "ENGTIME":
                    ParseEngtimeMessage(param);
                    break;
                case "AUTOSTART1":
                    ParseAutostartMessage(param, WarmUpAutorunSettingsUpdated);
                    break;
                case "AUTOSTART2":
                    ParseAutostartMessage(param, SaloonCoolingAutorunSettingsUpdated);
                    break;
                case "AUTOSTART3":
                    ParseAutostartMessage(param, BatteryChargeAutorunSettingsUpdated);
                    break;
                case "RASPSTART":
                    ParseRaspstartMessage(param);
                    break;
                default:
                    // Reached by commands this class does not handle, including PONG and text
                    // whose command part is empty or unmatched.
                    _unknownMessageReceived = true;
                    break;
            }
        }

        private string GenerateApplicationId()
        {
            // Builds the ID payload as semicolon-separated NAME:value pairs from the IMEI, the
            // device's manufacturer, model and OS version, and the start GUID; the other fields
            // carry fixed literal text.
            return $"DID:null;IMEI:{_carInfo.IMEI};PHONE:null;PID:null;MANUFACTURE:{_deviceInfoProviderService.Manufacturer};MODEL:{_deviceInfoProviderService.Model};OSVER:{_deviceInfoProviderService.OsVersion};GACC:nul;STARTID:{_carInfo.GUID}";
        }

        private void SendMessage<T>(string name, T val, bool translable = true)
        {
            // The default translable true gives '=' and false gives ':'; the value is appended in
            // its string form, so ALERT_DISARM with 30 becomes "ALERT_DISARM=30".
            char messageSeparator = translable ? TRANSLABLE_MESSAGE_SEPARATOR : NO_TRANSLABLE_MESSAGE_SEPARATOR;

            SendMessage(name + messageSeparator + val);
        }

        private void SendMessage(string message)
        {
            // Reads Key at send time, so changing _serverConnectionState between two sends changes
            // the key used. It needs the crypto service and the transport created by ConnectAsync.
            message = _cryptoService.EncryptString(message, Key);

            _dataTranfer.SendMessage(message);
        }

        /// <summary>
        /// Used during the handshake: a socket or IO failure disconnects and completes the attempt
        /// with ServerIsUnaccessible, and the false result tells the caller to stop. Other
        /// exceptions propagate.
        /// </summary>
        private bool SendMessageWithNetworkExceptionCatch(string name, string val)
        {
            try
            {
                SendMessage(name, val, false);

                return true;
            }
            catch (SocketException) { }
            catch (IOException) { }

            Disconnect();

            _connectionTcs?.TrySetResult(EServerConnectionResult.ServerIsUnaccessible);

            return false;
        }

        private void HandleConnectMessage()
        {
            // With a stored registration key it authenticates: CODE and IMEI go out under the
            // ConnectionAccepted key, a timer is armed to check for MODEL, and the state moves to
            // Connected, so later sends use the car's secret key as the first part. Without a key
            // it restarts the handshake on a new transport connection; once REGISTER has stored a
            // key, a later CONNECT takes this branch.
            if (!string.IsNullOrEmpty(_carInfo.RegistrationKey))
            {
                // Tries to connect to the car with the specified key

                _serverConnectionState = EServerConnectionState.ConnectionAccepted;

                _wrongCodeReceived = false;

                // The short-circuit means IMEI is not sent when CODE fails; the failing call has
                // already disconnected and completed the attempt.
                if (!SendMessageWithNetworkExceptionCatch("CODE", _pinCode) || !SendMessageWithNetworkExceptionCatch("IMEI", _carInfo.IMEI))
                {
                    return;
                }

                // The flags are cleared after the sends, so they reflect only replies handled
                // after this point.
                _modelReceived = false;
                _noClientReceived = false;
                _unknownMessageReceived = false;

                // Wait for modelname or an error
                var connectionTcs = _connectionTcs;
                // The attempt's TaskCompletionSource is captured so that a timer from an older
                // attempt can tell that the attempt has ended or been replaced.
                // FromCurrentSynchronizationContext runs the check on the main thread, where this
                // handler runs.
                Task.Delay(AppConstants.AUTH_LIMITATION_TIMEOUT).ContinueWith(t => CheckConnectionState(connectionTcs), TaskScheduler.FromCurrentSynchronizationContext());

                // Connected is set only after the sends, because CODE and IMEI have to be
                // encrypted with the ConnectionAccepted key.
                _carConnectionState = ECarConnectionState.Connected;
                _serverConnectionState = EServerConnectionState.Connected;

                return;
            }

            // Wants to register the car on the server

            _carInfo.GUID = Guid.NewGuid().ToString();

            // Registration path: after a new GUID and the default third key part, the transport
            // reconnects without being awaited.
            _thirdKeyPart = THIRD_KEY_PART;

            _serverConnectionState = EServerConnectionState.ConnectionProcessStarted;

            _dataTranfer.ReconnectAsync();
        }

        /// <summary>
        /// Runs AUTH_LIMITATION_TIMEOUT after CONNECT. It does nothing if MODEL or WRONGCODE
        /// arrived, or if the captured source is no longer current because ConnectAsync cleared it
        /// or a newer attempt began. Otherwise it disconnects and reports, in priority order,
        /// InvalidSecretKey after an unknown message, CarNotFound after NOCLIENT, or
        /// ConnectionTimeout.
        /// </summary>
        private void CheckConnectionState(TaskCompletionSource<EServerConnectionResult> connectionTcs)
        {
            if (_modelReceived || _wrongCodeReceived || connectionTcs != _connectionTcs)
            {
                return;
            }

            Disconnect();

            var result = EServerConnectionResult.ConnectionTimeout;
            if (_unknownMessageReceived)
            {
                result = EServerConnectionResult.InvalidSecretKey;
            }
            else if (_noClientReceived)
            {
                result = EServerConnectionResult.CarNotFound;
            }

            _connectionTcs?.TrySetResult(result);
        }

        private void UpdateCarConnectionState(ECarConnectionState value)
        {
            // Stores the car link state and raises the event with true only for Connected.
            _carConnectionState = value;
            CarConnectionStateChanged?.Invoke(ECarConnectionState.Connected == value);
        }

        private void ParseBalanceMessage(string balance)
        {
            // Text that does not convert raises no event.
            var balanceNullable = balance.StringsToNullableDouble();
            if (!balanceNullable.HasValue)
            {
                return;
            }

            BalanceUpdated?.Invoke(balanceNullable.Value);
        }

        private void ParseCrncyMessage(string crncy)
        {
            // The null check comes first because Regex.Match would throw on null.
            if (null == crncy || !CRNCY_REGEX.Match(crncy).Success)
            {
                return;
            }

            CurrencyChanged?.Invoke(crncy);
            return;
        }

        private void ParseTempMessage(string temp)
        {
            // TEMP and T_OUT both feed EngineTemperatureUpdated: TEMP drops text that does not
            // convert, while T_OUT raises null for "n/a" and otherwise whatever the conversion
            // returns, which may be null.
            var tempNullable = temp.StringsToNullableDouble();
            if (!tempNullable.HasValue)
            {
                return;
            }

            EngineTemperatureUpdated?.Invoke(tempNullable.Value);
        }

        private void ParseT_OutMessage(string temp)
        {
            if ("n/a" == temp)
            {
                EngineTemperatureUpdated?.Invoke(null);
                return;
            }

            EngineTemperatureUpdated?.Invoke(temp.StringsToNullableDouble());
        }

        private void ParseTgsmMessage(string tgsm)
        {
            // TGSM and T_IN both feed InCarTemperatureUpdated: TGSM drops text that does not
            // convert, while T_IN raises null for "n/a" and otherwise the raw conversion result.
            var tgsmNullable = tgsm.StringsToNullableDouble();
            if (!tgsmNullable.HasValue)
            {
                return;
            }

            InCarTemperatureUpdated?.Invoke(tgsmNullable);
        }

        private void ParseT_InMessage(string temp)
        {
            if ("n/a" == temp)
            {
                InCarTemperatureUpdated?.Invoke(null);
                return;
            }

            InCarTemperatureUpdated?.Invoke(temp.StringsToNullableDouble());
        }

        private void ParseFuelMessage(string fuel)
        {
            // "n/a" raises null. For a match, group 1 is the number and group 2 the unit: "%"
            // gives percentages, and "l", "L" or no unit gives litres, so "30" is read as 30
            // litres.
            if ("n/a" == fuel)
            {
                FuelValueUpdated?.Invoke(null);
                return;
            }

            Match match = FUEL_REGEX.Match(fuel);
            if (!match.Success)
            {
                return;
            }

            string val = match.Groups[1].Value;
            string unit = match.Groups[2].Value;

            var fuelValue = (double)val.StringsToNullableDouble();

            var fuelModel = new FuelValueModel
            {
                FuelValue = fuelValue,
                UnitMeasurement = ("%" == unit ? EFuelUnitMeasurement.Percentages : EFuelUnitMeasurement.Liters)
            };

            FuelValueUpdated?.Invoke(fuelModel);
            return;
        }

        private void ParseVoutMessage(string voutStr)
        {
            // Takes two comma-separated raw readings. A negative reading, as from a signed byte,
            // has 256 added so that each lies in 0 to 255. Fewer than two parts throws
            // IndexOutOfRangeException, which the main-thread wrapper reports.
            var voutParts = voutStr.Split(',', StringSplitOptions.RemoveEmptyEntries);
            double v1 = voutParts[0].StringsToDouble();
            if (v1 < 0)
            {
                v1 += 256d;
            }

            double v2 = voutParts[1].StringsToDouble();
            if (v2 < 0)
            {
                v2 += 256;
            }

            // Result is clamped at zero. Example: 128 and 0 give (128 + 0 - 1) * 3 / 256 / 8.2 *
            // 90.2, about 16.37; 0 and 0 give a negative value and so 0.
            double v_out_V = ((v1 * 1) + (v2 / 256) - 1) * 3 / 256 / 8.2d * 90.2d;
            if (v_out_V < 0)
            {
                v_out_V = 0;
            }

            CarVoltageUpdated?.Invoke(v_out_V);
        }

        private void ParseV_OutMessage(string voutStr)
        {
            // Carries the voltage directly as an invariant-culture number, or "n/a" for null;
            // other text throws FormatException for the wrapper.
            if ("n/a" == voutStr)
            {
                CarVoltageUpdated?.Invoke(null);
                return;
            }

            CarVoltageUpdated?.Invoke(double.Parse(voutStr, CultureInfo.InvariantCulture.NumberFormat));
        }

        private void ParseGpsMessage(string message)
        {
            // Expects "lat,lon" in invariant culture, such as "10.5,20.25"; text without exactly
            // two non-empty parts is ignored. The position event fires before the time event.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            var splitted = message.Split(',', StringSplitOptions.RemoveEmptyEntries);

            if (splitted.Length != 2)
            {
                return;
            }

            double lat = double.Parse(splitted[0], CultureInfo.InvariantCulture.NumberFormat);
            double lon = double.Parse(splitted[1], CultureInfo.InvariantCulture.NumberFormat);
            CarPositionUpdated?.Invoke(new Position(lat, lon));

            // The first position of this instance raises no time event; later ones stamp the local
            // receive time from DateTime.Now.
            if (_isFirstGpsUpdate)
            {
                _isFirstGpsUpdate = false;
                return;
            }

            LastUpdateCarPositionUpdated?.Invoke(DateTime.Now);
        }

        private void ParseGpsTsMessage(string paramsStr)
        {
            // GPS_TS gives the fix time as an integer timestamp, converted by UnixTimeConverter
            // and raised as the last position update time.
            if (string.IsNullOrEmpty(paramsStr))
            {
                return;
            }

            var lastGpsUpdateTime = UnixTimeConverter.ToDateTime(int.Parse(paramsStr));

            LastUpdateCarPositionUpdated?.Invoke(lastGpsUpdateTime);
        }

        /// <summary>
        /// Shared by GSM_RSSI and GPS_SATS; "n/a" and text that is not a number both raise null.
        /// </summary>
        private void ParseSignalMessage(string paramsStr, Action<ushort?> action)
        {
            ushort? val = null;

            if ("n/a" != paramsStr)
            {
                try
                {
                    val = ushort.Parse(paramsStr);
                }
                catch (FormatException) { }
            }

            action?.Invoke(val);
        }

        private void ParsePanicMessage(string panic)
        {
            // The first two hex digits give panicIndex, and each later byte pair is one event type
            // placed into a 16-slot ring. Slot 0 receives the byte just before panicIndex, each
            // further slot the byte before that, wrapping round, so the byte at panicIndex ends in
            // slot 15. Empty slots and Undefined types are dropped, and an empty message raises an
            // empty list.
            if (string.IsNullOrWhiteSpace(panic))
            {
                HistoryListUpdated?.Invoke(Enumerable.Empty<HistoryModel>());
                return;
            }

            var historyModels = new HistoryModel[16];

            var panicBuffer = panic;

            // Fewer than two characters makes Substring throw, and non-hex text makes Convert
            // throw; the main-thread wrapper catches and reports both.
            int panicIndex = Convert.ToInt32(panicBuffer.Substring(0, 2), 16);
            panicBuffer = panicBuffer.Remove(0, 2);

            // Panic message must have even number of symbols because protocol uses HEX-encoding.
            // Each byte is encoded with two HEX-symbols.
            if (panicBuffer.Length % 2 != 0)
            {
                return;
            }

            // The message must contain at least as many symbols as specified by panicIndex bytes.
            if (panicBuffer.Length < panicIndex * 2)
            {
                return;
            }

            for (int i = 0; i < panicBuffer.Length; i += 2)
            {
                EHistoryDescriptionType historyDescriptionType = (EHistoryDescriptionType)Convert.ToInt32(panicBuffer.Substring(i, 2), 16);

                // Example with panicIndex 2: byte 3 gets 15 - (3 - 2) = 14, byte 2 gets 15, and
                // byte 0 gets 17, wrapped to 1.
                int index = 15 - (i / 2 - panicIndex);

                if (index < 0)
                {
                    index += 16;
                }
                if (index > 15)
                {
                    index -= 16;
                }

                historyModels[index] = new HistoryModel
                {
                    Type = EHistoryType.Alarming,
                    DescriptionType = historyDescriptionType
                };
            }

            HistoryListUpdated?.Invoke(historyModels.Where(x => null != x && EHistoryDescriptionType.Undefined != x.DescriptionType).ToArray());
        }

        private void ParseTPanicMessage(string panic)
        {
            // TPANIC lists comma-separated 64-bit hex values whose high 32 bits are the event type
            // and low 32 bits a timestamp for UnixTimeConverter. Example: "0000000300000064" gives
            // type 3 and timestamp 100. The order is kept as sent.
            if (string.IsNullOrWhiteSpace(panic))
            {
                ExtendedHistoryListUpdated?.Invoke(Enumerable.Empty<HistoryModel>());
                return;
            }

            var historyModels = new LinkedList<HistoryModel>();

            foreach (var panicItem in panic.Trim().Split(','))
            {
                long panicValue = Convert.ToInt64(panicItem, 16);

                historyModels.AddLast(new HistoryModel
                {
                    Type = EHistoryType.Alarming,
                    DescriptionType = (EHistoryDescriptionType)(panicValue >> 32),
                    Date = UnixTimeConverter.ToDateTime((int)(panicValue & 0xFFFFFFFF))
                });
            }

            ExtendedHistoryListUpdated?.Invoke(historyModels);
        }

        private void ParseTPingMessage(string pingTimeStr)
        {
            // TPING carries the car's last ping as an integer timestamp; "n/a" or other
            // non-numeric text throws FormatException, which the wrapper reports.
            DateTime pingTime = UnixTimeConverter.ToDateTime(int.Parse(pingTimeStr));

            LastCarPingTimeUpdated?.Invoke(pingTime);
        }

        private void ParseStartFailMessage(string startFail)
        {
            // Codes that are not a byte from 0 to 255 are ignored.
            byte code = 0;
            if (!byte.TryParse(startFail, out code))
            {
                return;
            }

            StartEngineFailMessageReceived?.Invoke(code);
        }

        /// <summary>
        /// Takes the text before the first '-', strips trailing non-digits so the name ends at its
        /// last digit, then picks the first EModelSystem member in Enum.GetValues order whose name
        /// ends with it, ignoring case. Example: "X81abc-2" becomes "X81". On success it sets
        /// _model and raises ModelReceived with the full text.
        /// </summary>
        private bool ParseModelMessage(string modelFullName)
        {
            var systemNames = modelFullName.Split('-');
            if (!systemNames.Any())
            {
                return false;
            }

            string modelName = systemNames[0];

            int startIndex = modelName.Length;
            while (startIndex > 0)
            {
                if (char.IsNumber(modelName[startIndex - 1]))
                {
                    break;
                }

                --startIndex;
            }

            // A name with no digit at all cannot be matched.
            if (0 == startIndex)
            {
                return false;
            }

            modelName = modelName.Substring(0, startIndex);

            var modelEnum = default(EModelSystem?);

            foreach (EModelSystem model in Enum.GetValues(typeof(EModelSystem)))
            {
                if (model.ToString().EndsWith(modelName, StringComparison.InvariantCultureIgnoreCase))
                {
                    modelEnum = model;
                    break;
                }
            }

            if (!modelEnum.HasValue)
            {
                return false;
            }

            _model = modelEnum.Value;

            ModelReceived?.Invoke(modelEnum.Value, modelFullName);

            return true;
        }

        /// <summary>
        /// Mirrors GetSensorsStateString: a type's character in the text means its warning zone is
        /// off, and its upper-case form means its main zone is off. Each SensorState therefore gets
        /// the negated main check first and the negated warning check second, for the types the
        /// current _model offers.
        /// </summary>
        private void ParseSensorsMessage(string sensorsStateStr)
        {
            IDictionary<ECarSensorType, SensorState> sensorsList = new Dictionary<ECarSensorType, SensorState>();
            foreach (var typeSymbol in _model.GetAvailableSensorTypeChars())
            {
                sensorsList.Add(typeSymbol.Key, new SensorState(
                    !sensorsStateStr.Contains(char.ToUpper(typeSymbol.Value)),
                    !sensorsStateStr.Contains(typeSymbol.Value))
                );
            }

            SensorsListUpdated?.Invoke(sensorsList);
        }

        /// <summary>
        /// Old-system levels: for each type _model offers, its character is followed by warning,
        /// main and (except for Additional) engine-running level characters. A missing type gets
        /// zero for all three, and too short a string throws IndexOutOfRangeException, which the
        /// wrapper reports.
        /// </summary>
        private void ParseSensorsLevelMessage(string sensorsLevelsStr)
        {
            if (string.IsNullOrWhiteSpace(sensorsLevelsStr))
            {
                return;
            }

            // Converts string-state of old Cobra/Condor systems to sensitivity level
            Func<char, int, int, double> getSensorLevel = (value, start, stop) =>
            {
                // Inverse of GetSensorsLevelString: the step is 79 minus the code, and the percent
                // is (step - start) * 100 / (stop - start), rounded. Example: code 63 on range 0
                // to 31 gives 16 * 100 / 31 = 51.6, rounded to 52.
                double roundedValue = Round((SENSOR_CONSTANT - value - start) * 100d / (stop - start));

                if (_model.CannotStartEngine())
                {
                    // Don't allow to set sensor level less than 10%
                    roundedValue = Math.Max(Math.Min(roundedValue, 100), 10);
                }
                else
                {
                    // Models that can start the engine clamp to 0 to 100.
                    roundedValue = Math.Max(Math.Min(roundedValue, 100), 0);
                }

                return roundedValue;
            };

            IDictionary<ECarSensorType, SensorLevel> sensorLevelsList = new Dictionary<ECarSensorType, SensorLevel>();
            foreach (var type in _model.GetAvailableSensorTypes())
            {
                var sensorLevel = new SensorLevel();

                // Both ranges depend on the type and on _model; only the hit sensor of a model
                // that cannot start the engine has distinct main and warning ranges.
                var mainZoneRanges = GetSensorSensetivityRanges(type, true);
                var warningZoneRanges = GetSensorSensetivityRanges(type, false);
                var sensorIndex = sensorsLevelsStr.IndexOf(_model.GetSensorTypeChar(type));

                if (sensorIndex >= 0)
                {
                    sensorLevel.WarningZoneSensitivity = getSensorLevel(sensorsLevelsStr[sensorIndex + 1], warningZoneRanges.Start, warningZoneRanges.Stop);
                    sensorLevel.MainZoneSensitivity = getSensorLevel(sensorsLevelsStr[sensorIndex + 2], mainZoneRanges.Start, mainZoneRanges.Stop);

                    if (ECarSensorType.Additional != type)
                    {
                        sensorLevel.MainZoneWithTheEngineRunningSensitivity = getSensorLevel(sensorsLevelsStr[sensorIndex + 3], mainZoneRanges.Start, mainZoneRanges.Stop);
                    }
                }
                else
                {
                    sensorLevel.MainZoneSensitivity = 0;
                    sensorLevel.MainZoneWithTheEngineRunningSensitivity = 0;
                    sensorLevel.WarningZoneSensitivity = 0;
                }

                sensorLevelsList.Add(type, sensorLevel);
            }

            SensorsLevelsListUpdated?.Invoke(sensorLevelsList);
        }

        private OldSensorSensetivityRanges GetSensorSensetivityRanges(ECarSensorType type, bool forMainZone)
        {
            // Starts from 0 to 31; models that cannot start the engine use -2 to 18 (main) or 6 to
            // 26 (warning) for the hit sensor and 0 to 30 for the others.
            var ranges = ENGINE_ENABLED_SENSETIVITY_RANGES;
            if (_model.CannotStartEngine())
            {
                switch (type)
                {
                    case ECarSensorType.Hit:
                        // Cobra/Condor  can use internal and external kick sensors
                        ranges = forMainZone ? WITHOUT_ENGINE_KIK_SENSOR_MAIN_ZONE_SENSETIVITY_RANGES : WITHOUT_ENGINE_KIK_SENSOR_WARNING_ZONE_SENSETIVITY_RANGES;
                        break;
                    default:
                        ranges = WITHOUT_ENGINE_COMMON_SENSETIVITY_RANGES;
                        break;
                }
            }

            return ranges;
        }

        private void ParseWarningZone(ECarSensorType sensorType, string paramsStr)
        {
            ParseZone(sensorType, paramsStr, WarningZoneUpdated);
        }

        private void ParseMainZone(ECarSensorType sensorType, string paramsStr)
        {
            ParseZone(sensorType, paramsStr, MainZoneUpdated);
        }

        private void ParseEngineZone(ECarSensorType sensorType, string paramsStr)
        {
            ParseZone(sensorType, paramsStr, EngineZoneUpdated);
        }

        private void ParseZone(ECarSensorType sensorType, string paramsStr, Action<ECarSensorType, double> eventHandler)
        {
            // Shared by the SENS_* messages. The null check is needed because the event is invoked
            // directly below. The integer is raised unchanged, and non-integer text throws
            // FormatException for the wrapper.
            if ("n/a" == paramsStr || null == eventHandler)
            {
                return;
            }

            eventHandler(sensorType, int.Parse(paramsStr));
        }

        private void ParseDistance(string paramsStr)
        {
            // DISTANCE is in metres and is raised as the motion sensor's main zone in kilometres,
            // so "1500" gives 1.5; it is ignored when _model has no motion sensor.
            if ("n/a" == paramsStr || !_model.GetAvailableSensorTypes().Contains(ECarSensorType.Motion))
            {
                return;
            }

            MainZoneUpdated?.Invoke(ECarSensorType.Motion, paramsStr.StringsToDouble() / METERS_IN_KILOMETER);
        }

        private void ParseStateMessage(string stateStr)
        {
            // Every flag starts cleared and is set by the characters present, and all events fire
            // on each STATE message whether anything changed or not. Example: "FDID" gives Forced,
            // engine Started and driver door open.
            bool hasEnginePreheating = false;
            bool hasIgnition = false;
            bool hasHood = false;
            bool hasBoot = false;
            EForceState forceState = EForceState.Unforced;
            bool hasDriversDoor = false;
            bool hasPassengerDoor = false;
            EEngineState engineState = EEngineState.Stopped;
            bool hasEngineBlock = false;
            bool hasFirstAdditionalChannel = false;
            bool hasSecondAdditionalChannel = false;
            bool hasThirdAdditionalChannel = false;
            bool hasPanic = false;
            bool hasServiceMode = false;
            bool hasAnj = false;
            bool hasHeadlights = false;
            bool hasTurboTimerMode = false;
            bool hasIgnitionSupportMode = false;

            for (int i = 0; i < stateStr.Length; i++)
            {
                char stateSymbol = stateStr[i];

                // For the force and engine states the last matching character wins; unknown
                // characters are skipped.
                switch (stateSymbol)
                {
                    case 'F':
                        forceState = EForceState.Forced;
                        break;
                    case 'f':
                        forceState = EForceState.UnforcedWithCancel;
                        break;
                    case 'S':
                        hasServiceMode = true;
                        break;
                    case 'D':
                        engineState = EEngineState.Started;
                        break;
                    case 'R':
                        hasTurboTimerMode = true;
                        break;
                    case 'r':
                        hasIgnitionSupportMode = true;
                        break;
                    case 'd':
                        engineState = EEngineState.Starting;
                        break;
                    case 'P':
                        hasPanic = true;
                        break;
                    case 'A':
                        hasAnj = true;
                        break;
                    case 'B':
                        hasEngineBlock = true;
                        break;
                    case 'I':
                        // 'I' and 'O' start two-character codes; ++i consumes the second
                        // character, so a trailing 'I' or 'O' throws IndexOutOfRangeException,
                        // which the wrapper reports.
                        switch (stateStr[++i])
                        {
                            case 'D':
                                hasDriversDoor = true;
                                break;
                            case 'P':
                                hasPassengerDoor = true;
                                break;
                            case 'H':
                                hasHood = true;
                                break;
                            case 'B':
                                hasBoot = true;
                                break;
                            case 'I':
                                hasIgnition = true;
                                break;
                        }
                        break;
                    case 'O':
                        switch (stateStr[++i])
                        {
                            case 'P':
                                hasEnginePreheating = true;
                                break;
                            case 'L':
                                hasHeadlights = true;
                                break;
                            case '1':
                                hasFirstAdditionalChannel = true;
                                break;
                            case '2':
                                hasSecondAdditionalChannel = true;
                                break;
                            case '3':
                                hasThirdAdditionalChannel = true;
                                break;
                        }
                        break;
                }
            }

            EnginePreheatingStateUpdated?.Invoke(hasEnginePreheating);
            IgnitionStateUpdated?.Invoke(hasIgnition);
            HoodOpenStateUpdated?.Invoke(hasHood);
            TrunkOpenStateUpdated?.Invoke(hasBoot);
            ForceStateUpdated?.Invoke(forceState);
            DriverDoorOpenStateChanged?.Invoke(hasDriversDoor);
            PassengerDoorOpenStateChanged?.Invoke(hasPassengerDoor);
            EngineStateUpdated?.Invoke(engineState);
            EngineBlockStateUpdated?.Invoke(hasEngineBlock);
            AdditionalChannel1StateChanged?.Invoke(hasFirstAdditionalChannel);
            AdditionalChannel2StateChanged?.Invoke(hasSecondAdditionalChannel);
            AdditionalChannel3StateChanged?.Invoke(hasThirdAdditionalChannel);
            PanicStateChanged?.Invoke(hasPanic);
            ServiceModeStateChanged?.Invoke(hasServiceMode);
            AnjStateChanged?.Invoke(hasAnj);
            HeadlightsStateChanged?.Invoke(hasHeadlights);
            TurboTimerModeStateUpdated?.Invoke(hasTurboTimerMode);
            IgnitionSupportModeStateUpdated?.Invoke(hasIgnitionSupportMode);
        }

        private void ParseAvailableSysFunctionMessage(string message)
        {
            // The parameter is a binary string, so "00000101" becomes 5 before the cast to
            // EAvailableSysFunction.
            byte func = Convert.ToByte(message, 2);

            AvailableSysFunctionMessageReceived?.Invoke((EAvailableSysFunction)func);
        }

        private void ParseNotificationCallMessage(string paramsStr)
        {
            // Reads four flag characters by position with ToBool, in the order
            // SendNotificationSettings writes them; a shorter string throws
            // IndexOutOfRangeException.
            var settings = new CallNotificationSettings
            {
                WhenAlarm = paramsStr[0].ToBool(),
                WhenCarUnforced = paramsStr[1].ToBool(),
                WhenBatteryDischarged = paramsStr[2].ToBool(),
                WhenSensorsTriggered = paramsStr[3].ToBool()
            };

            CallNotificationSettingsUpdated?.Invoke(settings);
        }

        private void ParseNotificationSmsMessage(string paramsStr)
        {
            // Reads six flag characters by position, matching the NOTIFICAT_SMS layout that
            // SendNotificationSettings writes.
            var settings = new SmsNotificationSettings
            {
                WhenAlarm = paramsStr[0].ToBool(),
                WhenCarUnforced = paramsStr[1].ToBool(),
                WhenBatteryDischarged = paramsStr[2].ToBool(),
                WhenLowCashBalance = paramsStr[3].ToBool(),
                WhenEngineAutorunOccured = paramsStr[4].ToBool(),
                WhenSensorsTriggered = paramsStr[5].ToBool()
            };

            SmsNotificationSettingsUpdated?.Invoke(settings);
        }

        private void ParseAlertDisarmMessage(string paramsStr)
        {
            byte? delay = default(byte?);

            // "off" gives null; any other text must parse as a byte.
            if ("off" != paramsStr)
            {
                delay = byte.Parse(paramsStr);
            }

            DisarmingNotifyCallDelayUpdated?.Invoke(delay);
        }

        private void ParseAlertCriticBalanceMessage(string paramsStr)
        {
            ushort? lowBalanceValue = default(ushort?);

            // "off" gives null; any other text must parse as a ushort.
            if ("off" != paramsStr)
            {
                lowBalanceValue = ushort.Parse(paramsStr);
            }

            LowBalanceNotifyValueUpdated?.Invoke(lowBalanceValue);
        }

        private void ParseEngtimeMessage(string paramsStr)
        {
            // Layout "flag,value", such as "1,20": the flag is the first character and the value
            // is everything after the first comma. Without a comma, IndexOf gives -1 and the whole
            // string is parsed as the value.
            var settings = new EngineWorkDuration
            {
                EngineWorkDurationOn = paramsStr[0].ToBool(),
                EngineWorkDurationValue = byte.Parse(paramsStr.Substring(paramsStr.IndexOf(SETTINGS_SEPARATOR[0]) + 1))
            };

            EngineWorkDurationUpdated?.Invoke(settings);
        }

        private void ParseAutostartMessage(string paramsStr, Action<EngineRunRangedSetting> action)
        {
            // Four comma fields as written by SendAutomaticEngineStartSettings, such as
            // "1,-5.3,0,10". The flags are the first characters of fields 0 and 2, and the values
            // are fields 1 and 3 narrowed to float. Fewer than four fields, or an empty flag
            // field, throws IndexOutOfRangeException.
            var data = paramsStr.Split(SETTINGS_SEPARATOR[0]);

            char isOnRangeActive = data[0][0];
            char isOffRangeActive = data[2][0];

            var settings = new EngineRunRangedSetting()
            {
                IsOnRangeActive = isOnRangeActive.ToBool(),
                OnRangeValue = (float)data[1].StringsToDouble(),
                IsOffRangeActive = isOffRangeActive.ToBool(),
                OffRangeValue = (float)data[3].StringsToDouble()
            };

            action?.Invoke(settings);
        }

        private void ParseRaspstartMessage(string paramsStr)
        {
            // Each record is "D.hhmm.T", so "1.0730.2" gives Monday at 07:30 with type 2. A record
            // that does not match leaves empty groups, so indexing [0] throws and the wrapper
            // drops the whole message. An empty parameter raises an empty list.
            string[] records = paramsStr.Split(new[] { SETTINGS_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

            IList<AutorunEngineScheduleItem> items = new List<AutorunEngineScheduleItem>();

            foreach (string record in records)
            {
                Match match = RASPSTART_REGEX.Match(record);

                DayOfWeek weekDay = RASPSTART_DAY_MAPPING.First(x => x.Item2 == match.Groups[1].Value[0]).Item1;
                int hours = int.Parse(match.Groups[2].Value);
                int minutes = int.Parse(match.Groups[3].Value);

                EAutorunType autorunType = (EAutorunType)int.Parse(match.Groups[4].Value);

                items.Add(new AutorunEngineScheduleItem()
                {
                    WeekDay = weekDay,
                    StartTime = new TimeSpan(hours, minutes, 0),
                    AutorunType = autorunType
                });
            }

            AutorunScheduleUpdated?.Invoke(items);
        }

        private void SendCommand(CarInfo carInfo, ECarExecuteCommand command, string parameter)
        {
            // Most commands become CMD with a two-digit code. The phone commands use PHONE or
            // PHONE0 to PHONE9, the same names RecognizeServerResponse reads, with the value taken
            // from parameter or, for SaveCarPhone, from CarInfo.Phone. Any other command throws
            // InvalidOperationException before anything is sent.
            string protocolCommand = "CMD";

            string val = "";
            switch (command)
            {
                case ECarExecuteCommand.Force:
                    val = "01";
                    break;
                case ECarExecuteCommand.Unforce:
                    val = "02";
                    break;
                case ECarExecuteCommand.ServiceModeOn:
                    val = "03";
                    break;
                case ECarExecuteCommand.ServiceModeOff:
                    val = "02";
                    break;
                case ECarExecuteCommand.SearchOn:
                    val = "04";
                    break;
                case ECarExecuteCommand.SearchOff:
                    val = "04";
                    break;
                case ECarExecuteCommand.AlarmOn:
                    val = "05";
                    break;
                case ECarExecuteCommand.AlarmOff:
                    val = "06";
                    break;
                case ECarExecuteCommand.AHJOn:
                    val = "07";
                    break;
                case ECarExecuteCommand.AHJOff:
                    val = "08";
                    break;
                case ECarExecuteCommand.BlockEngine:
                    val = "09";
                    break;
                case ECarExecuteCommand.UnblockEngine:
                    val = "02";
                    break;
                case ECarExecuteCommand.OpenCentralLock:
                    val = "10";
                    break;
                case ECarExecuteCommand.CloseCentralLock:
                    val = "11";
                    break;
                case ECarExecuteCommand.OpenTrunk:
                    val = "12";
                    break;
                case ECarExecuteCommand.AdditionalChannel_1_On:
                    val = "13";
                    break;
                case ECarExecuteCommand.AdditionalChannel_1_Off:
                    val = "14";
                    break;
                case ECarExecuteCommand.AdditionalChannel_2_On:
                    val = "16";
                    break;
                case ECarExecuteCommand.AdditionalChannel_2_Off:
                    val = "17";
                    break;
                case ECarExecuteCommand.ComfortOn:
                    val = "19";
                    break;
                case ECarExecuteCommand.StartEngine:
                    val = "20";
                    break;
                case ECarExecuteCommand.CancelStartEngine:
                    val = "21";
                    break;
                case ECarExecuteCommand.RequestCoordinatesFromSMS:
                    val = "22";
                    break;
                case ECarExecuteCommand.RequestCoordinatesFromMMS:
                    val = "23";
                    break;
                case ECarExecuteCommand.RequestCoordinatesFromGPS:
                    val = "24";
                    break;
                case ECarExecuteCommand.CancelReforce:
                    val = "25";
                    break;
                case ECarExecuteCommand.StopEngine:
                    val = "26";
                    break;
                case ECarExecuteCommand.AdditionalChannel_3_On:
                    val = "27";
                    break;
                case ECarExecuteCommand.AdditionalChannel_3_Off:
                    val = "28";
                    break;
                case ECarExecuteCommand.EnginePreheatingOn:
                    val = "30";
                    break;
                case ECarExecuteCommand.EnginePreheatingOff:
                    val = "31";
                    break;
                case ECarExecuteCommand.SaveCarPhone:
                    protocolCommand = "PHONE";
                    val = carInfo.Phone;
                    break;
                case ECarExecuteCommand.SaveGSMMonitoringPhone:
                    protocolCommand = "PHONE0";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveVoiceNotificationPhone1:
                    protocolCommand = "PHONE1";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveVoiceNotificationPhone2:
                    protocolCommand = "PHONE2";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveVoiceNotificationPhone3:
                    protocolCommand = "PHONE3";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveSMSNotificationPhone1:
                    protocolCommand = "PHONE4";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveSMSNotificationPhone2:
                    protocolCommand = "PHONE5";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveSMSNotificationPhone3:
                    protocolCommand = "PHONE6";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveServicesPhone1:
                    protocolCommand = "PHONE7";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveServicesPhone2:
                    protocolCommand = "PHONE8";
                    val = parameter;
                    break;
                case ECarExecuteCommand.SaveServicesPhone3:
                    protocolCommand = "PHONE9";
                    val = parameter;
                    break;
                default:
                    throw new InvalidOperationException("MagnuM 8 protocol --> ExecuteCommand --> Invalid command! : " + command.ToString());
            }

            SendMessage(protocolCommand, val, true);
        }

        private string GetSensorsStateString(IEnumerable<Sensor> sensors)
        {
            // For each sensor, appends its type character when the warning zone is off and the
            // upper-case character when the main zone is off, so an empty string means every zone
            // is on. ParseSensorsMessage reads the same layout.
            StringBuilder sb = new StringBuilder();

            foreach (var sensor in sensors)
            {
                var sensorTypeChar = _model.GetSensorTypeChar(sensor.Type);

                if (!sensor.WarningZoneOn)
                {
                    sb.Append(sensorTypeChar);
                }

                if (!sensor.MainZoneOn)
                {
                    sb.Append(char.ToUpper(sensorTypeChar));
                }
            }

            return sb.ToString();
        }

        private string GetSensorsLevelString(IEnumerable<Sensor> sensors)
        {
            // Old-system level string: for each sensor, its type character followed by warning,
            // main and engine-running level characters, each built by converter from that zone's
            // range.
            StringBuilder sb = new StringBuilder();
            Func<double, int, int, char> converter = (val, start, stop) =>
            {
                val = Round(val);
                if (_model.CannotStartEngine())
                {
                    val = Math.Max(val, 10);
                }

                // Converts the percent to a step, clamps it to 0 to 31 and encodes it as 79 minus
                // the step. Example: 52 on range 0 to 31 gives 31 * 52 / 100 = 16.12, rounded to
                // 16, which is code 63. For models that cannot start the engine, values below 10
                // are first raised to 10.
                int result = Round((stop - start) * val / 100d + start);
                result = Math.Max(Math.Min(result, 31), 0);
                return (char)(SENSOR_CONSTANT - result);
            };

            foreach (var sensor in sensors)
            {
                var mainZoneRanges = GetSensorSensetivityRanges(sensor.Type, true);
                var warningZoneRanges = GetSensorSensetivityRanges(sensor.Type, false);

                sb.Append(_model.GetSensorTypeChar(sensor.Type));
                sb.Append(converter(sensor.WarningZoneValue, warningZoneRanges.Start, warningZoneRanges.Stop));
                sb.Append(converter(sensor.MainZoneValue, mainZoneRanges.Start, mainZoneRanges.Stop));
                sb.Append(converter(sensor.EngineTurnOnValue, mainZoneRanges.Start, mainZoneRanges.Stop));
            }

            return sb.ToString();
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// Pads a key part with '%' up to the required length, so ("AB", 5) gives "AB%%%"; a longer
        /// part is returned whole, so Key can be longer than 16 characters.
        /// </summary>
        private static string Increase(string keyPart, int keyPartLength)
        {
            if (keyPart.Length < keyPartLength)
            {
                int add = keyPartLength - keyPart.Length;

                return keyPart + new string('%', add);
            }

            return keyPart;
        }

        private int Round(double val)
        {
            // Adds 0.5 and casts, which rounds halves up for positive values, so 2.5 gives 3; for
            // negatives the cast truncates toward zero, so -2.0 gives -1.
            return (int)(val + 0.5);
        }

        /// <summary>
        /// Trims, then removes the NUL characters that the command pattern allows.
        /// </summary>
        private static string DeleteEndings(string str) => str.Trim().Replace("\0", string.Empty);

        #endregion
    }
}
