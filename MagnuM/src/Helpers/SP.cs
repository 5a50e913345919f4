/*
 * Holds string key constants, each equal to its own name, plus a table that maps six sensor types
 * to the sensor key constants.
 */
using System.Collections.Generic;
using MagnuM.Enums;
using MagnuM.Resources;
using MagnuM.Services;
using Xamarin.Forms;

namespace MagnuM.Helpers
{
    public static class SP
    {
        /// <summary>
        /// Built from the sensor key constants further down; because those are compile-time
        /// constants, the table is filled correctly even though it appears first. An ECarSensorType
        /// outside these six entries has no entry, so indexing it throws KeyNotFoundException.
        /// </summary>
        public static readonly IDictionary<ECarSensorType, string> SENSOR_TYPE_NAMES =
            new Dictionary<ECarSensorType, string>
            {
                {ECarSensorType.Hit, HitSensor},
                {ECarSensorType.Incline, InclineSensor},
                {ECarSensorType.Movement, MovementSensor},
                {ECarSensorType.Motion, MotionSensor},
                {ECarSensorType.Dimension, DimensionSensor},
                {ECarSensorType.Additional, AdditionalSensor}
            };


        #region Keys

        /// <summary>
        /// Each value is the identifier's own text, so all keys are distinct; changing a string
        /// changes the key itself, while renaming the identifier does not.
        /// </summary>
        public const string ModelSystem = "ModelSystem";
        public const string IsBatteryDischarged = "IsBatteryDischarged";
        public const string IsDriverDoorOpened = "IsDriverDoorOpened";
        public const string IsPassengerDoorOpened = "IsPassengerDoorOpened";
        public const string IsHeadlightTurnedOn = "IsHeadlightTurnedOn";
        public const string EngineBlocked = "EngineBlocked";
        public const string IsHoodOpen = "IsHoodOpen";
        public const string IsTrunkOpen = "IsTrunkOpen";
        public const string AlarmOn = "AlarmOn";
        public const string CentralLockOpened = "CentralLockOpened";
        public const string AHJOn = "AHJOn";
        public const string ServiceModeOn = "ServiceModeOn";
        /// <summary>
        /// The three additional-channel keys differ only by their number, 1 to 3.
        /// </summary>
        public const string AdditionalChannel_1_On = "AdditionalChannel_1_On";
        public const string AdditionalChannel_2_On = "AdditionalChannel_2_On";
        public const string AdditionalChannel_3_On = "AdditionalChannel_3_On";
        /// <summary>
        /// State and mode keys; StateEngine and IgnitionState are different strings and are not
        /// interchangeable.
        /// </summary>
        public const string IgnitionState = "IgnitionState";
        public const string StateEngine = "StateEngine";
        public const string StateForce = "StateForce";
        public const string StateParking = "StateParking";
        public const string TurboTimerMode = "TurboTimerMode";
        public const string IgnitionSupportMode = "IgnitionSupportMode";
        public const string SearchOn = "SearchOn";
        public const string ComfortOn = "ComfortOn";
        /// <summary>
        /// Keys for firmware, model, last ping time, balance with currency, and signal levels.
        /// </summary>
        public const string VersionFirmware = "VersionFirmware";
        public const string ModelName = "ModelName";
        public const string LastCarPingDateTime = "LastCarPingDateTime";
        public const string Balance = "Balance";
        public const string Currency = "Currency";
        public const string GpsSignalLevel = "GpsSignalLevel";
        public const string GsmSignalLevel = "GsmSignalLevel";
        public const string CarPosition = "CarPosition";
        public const string LastUpdateCarPosition = "LastUpdateCarPosition";
        /// <summary>
        /// Keys for measured values: temperatures, voltage, fuel level and the start-engine error
        /// code.
        /// </summary>
        public const string EngineTemperature = "EngineTemperature";
        public const string CarVoltage = "CarVoltage";
        public const string SalonTemperature = "SalonTemperature";
        public const string FuelLevel = "FuelLevel";
        public const string StartEngineErrorCode = "StartEngineErrorCode";
        /// <summary>
        /// SavePasswordsOn and the later SavePasswords are two different keys.
        /// </summary>
        public const string SavePasswordsOn = "SavePasswordsOn";
        /// <summary>
        /// Phone number keys, one for each notification or contact channel.
        /// </summary>
        public const string PhoneNumberGSMChanelNotification = "PhoneNumberGSMChanelNotification";
        public const string PhoneNumberCustomerService = "PhoneNumberCustomerService";
        public const string PhoneNumberSMSNotification = "PhoneNumberSMSNotification";
        public const string PhoneNumberVoiceNotification = "PhoneNumberVoiceNotification";
        /// <summary>
        /// These six sensor keys are the values of SENSOR_TYPE_NAMES, so editing one also changes
        /// that table's entry.
        /// </summary>
        public const string HitSensor = "HitSensor";
        public const string InclineSensor = "InclineSensor";
        public const string MovementSensor = "MovementSensor";
        public const string MotionSensor = "MotionSensor";
        public const string DimensionSensor = "DimensionSensor";
        public const string AdditionalSensor = "AdditionalSensor";
        public const string SavePasswords = "SavePasswords";
        public const string AdditionalChannelNames = "AdditionalChannelNames";
        /// <summary>
        /// Notification option keys, followed by the engine and climate keys through ScheduledList.
        /// </summary>
        public const string NotificationCall = "NotificationCall";
        public const string NotificationAlertDisarm = "NotificationAlertDisarm";
        public const string NotificationSMS = "NotificationSMS";
        public const string NotificationAlertCriticalBalance = "NotificationAlertCriticalBalance";
        public const string EngineWorkDuration = "EngineWorkDuration";
        public const string EnginePreheating = "EnginePreheating";
        public const string EngineWarmUp = "EngineWarmUp";
        public const string SalonCooling = "SalonCooling";
        public const string BatteryCharge = "BatteryCharge";
        public const string ScheduledList = "ScheduledList";
        /// <summary>
        /// Remaining keys for available functions, message history, PIN code and map region.
        /// </summary>
        public const string AvailableSysFunction = "AvailableSysFunction";
        public const string HistoryMessages = "HistoryMessages";
        public const string PinCode = "PinCode";
        public const string MapRegion = "MapRegion";

        #endregion
    }
}
