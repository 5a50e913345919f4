/*
 * Defines the text keys of the exchange protocol with the unit as string constants, plus three
 * lookup tables. The tables give the sensor setting key for each sensor type in a given zone. Code
 * building or parsing messages refers to these names instead of literals, so the spelling of each
 * value must match what the unit uses.
 */
namespace MagnuM.ProjConstants
{
    using MagnuM.Enums;
    using System.Collections.Generic;

    /// <summary>
    /// Class with main program constants.
    /// Exchange protocol with unit and next constants.
    /// </summary>
    public static class ProtocolMessages
    {
        /// <summary>
        /// Each constant's value is its own name; changing a value changes the wire text, not just
        /// the identifier.
        /// </summary>
        public const string ID = "ID";
        public const string CODE = "CODE";
        public const string IMEI = "IMEI";
        public const string NOCLIENT = "NOCLIENT";
        public const string CLIENT = "CLIENT";
        public const string SECURE = "SECURE";
        public const string PING = "PING";
        public const string PONG = "PONG";
        public const string TPING = "TPING";
        public const string SENSORS = "SENSORS";
        public const string SENSLEVS = "SENSLEVS";
        /// <summary>
        /// The suffix marks the zone: _M keys go in MAIN_ZONE_MESSAGES, _W in WARNING_ZONE_MESSAGES
        /// and _E in ENGINE_ZONE_MESSAGES.
        /// </summary>
        public const string SENS_SHOCK_M = "SENS_SHOCK_M";
        public const string SENS_SHOCK_W = "SENS_SHOCK_W";
        public const string SENS_SHOCK_E = "SENS_SHOCK_E";
        public const string SENS_TILT_M = "SENS_TILT_M";
        public const string SENS_TILT_W = "SENS_TILT_W";
        public const string SENS_TILT_E = "SENS_TILT_E";
        public const string SENS_SPACE_M = "SENS_SPACE_M";
        public const string SENS_SPACE_W = "SENS_SPACE_W";
        public const string SENS_SPACE_E = "SENS_SPACE_E";
        public const string DISTANCE = "DISTANCE";
        public const string RASPSTART = "RASPSTART";
        public const string RDY = "RDY";
        public const string REGISTER = "REGISTER";
        public const string CRNCY = "CRNCY";
        public const string CONNECT = "CONNECT";
        public const string REGISTERTIMEOUT = "REGISTERTIMEOUT";
        public const string WRONGCODE = "WRONGCODE";
        public const string STATE = "STATE";
        public const string MODEL = "MODEL";
        public const string BALANCE = "BALANCE";
        public const string TEMP = "TEMP";
        public const string T_OUT = "T_OUT";
        public const string TGSM = "TGSM";
        public const string T_IN = "T_IN";
        /// <summary>
        /// VOUT and V_OUT are separate keys with different text, so both are kept.
        /// </summary>
        public const string VOUT = "VOUT";
        public const string V_OUT = "V_OUT";
        public const string FUEL = "FUEL";
        public const string GPS = "GPS";
        public const string GPS_TS = "GPS_TS";
        public const string GSM_RSSI = "GSM_RSSI";
        public const string GPS_SATS = "GPS_SATS";
        public const string PANIC = "PANIC";
        public const string TPANIC = "TPANIC";
        public const string STARTFAIL = "STARTFAIL";
        public const string PHONE = "PHONE";
        /// <summary>
        /// PHONE0 to PHONE9 name ten numbered phone slots alongside the plain PHONE key.
        /// </summary>
        public const string PHONE0 = "PHONE0";
        public const string PHONE1 = "PHONE1";
        public const string PHONE2 = "PHONE2";
        public const string PHONE3 = "PHONE3";
        public const string PHONE4 = "PHONE4";
        public const string PHONE5 = "PHONE5";
        public const string PHONE6 = "PHONE6";
        public const string PHONE7 = "PHONE7";
        public const string PHONE8 = "PHONE8";
        public const string PHONE9 = "PHONE9";
        public const string AVFUNCT = "AVFUNCT";
        /// <summary>
        /// AUTOSTART1 to AUTOSTART3 are numbered keys, one per entry.
        /// </summary>
        public const string AUTOSTART1 = "AUTOSTART1";
        public const string AUTOSTART2 = "AUTOSTART2";
        public const string AUTOSTART3 = "AUTOSTART3";
        public const string ENGTIME = "ENGTIME";
        public const string NOTIFICAT_SMS = "NOTIFICAT_SMS";
        public const string NOTIFICAT_CALL = "NOTIFICAT_CALL";
        public const string ALERT_DISARM = "ALERT_DISARM";
        public const string ALERT_CRITIC_BALANCE = "ALERT_CRITIC_BALANCE";

        /// <summary>
        /// Maps each of the three sensor types to its key for the main zone, e.g. Incline gives
        /// "SENS_TILT_M". Looking up any other ECarSensorType with the indexer throws
        /// KeyNotFoundException. The field is readonly, but the Dictionary it holds can still be
        /// changed at run time.
        /// </summary>
        public static readonly IDictionary<ECarSensorType, string> MAIN_ZONE_MESSAGES = new Dictionary<ECarSensorType, string>
        {
            { ECarSensorType.Hit, SENS_SHOCK_M },
            { ECarSensorType.Incline, SENS_TILT_M },
            { ECarSensorType.Dimension, SENS_SPACE_M }
        };
        /// <summary>
        /// Same three sensor types for the warning zone, e.g. Hit gives "SENS_SHOCK_W".
        /// </summary>
        public static readonly IDictionary<ECarSensorType, string> WARNING_ZONE_MESSAGES = new Dictionary<ECarSensorType, string>
        {
            { ECarSensorType.Hit, SENS_SHOCK_W },
            { ECarSensorType.Incline, SENS_TILT_W },
            { ECarSensorType.Dimension, SENS_SPACE_W }
        };
        /// <summary>
        /// Same three sensor types for the engine zone, e.g. Dimension gives "SENS_SPACE_E".
        /// </summary>
        public static readonly IDictionary<ECarSensorType, string> ENGINE_ZONE_MESSAGES = new Dictionary<ECarSensorType, string>
        {
            { ECarSensorType.Hit, SENS_SHOCK_E },
            { ECarSensorType.Incline, SENS_TILT_E },
            { ECarSensorType.Dimension, SENS_SPACE_E }
        };
    }
}
