using MagnuM.Enums;
using MagnuM.Models;
using MagnuM.Models.AutomaticEngineStart;
using MagnuM.Models.Notifications;
using MagnuM.Objects;
using MagnuM.Services.Protocol.Objects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TK.CustomMap;

namespace MagnuM.Services.Protocol
{
    /// <summary>
    /// Link to the car through the server: one event per reported value, plus the command methods.
    /// Several value events carry nullable types (double?, ushort?, byte?), so handlers must accept
    /// null.
    /// </summary>
    public interface ISystemProtocol
    {
        /// <summary>
        /// Событие получения номера системы
        /// </summary>
        event Action<EModelSystem, string> ModelReceived;

        /// <summary>
        /// Обновление баланса
        /// </summary>
        event Action<double> BalanceUpdated;

        /// <summary>
        /// Обновление напряжения на аккумуляторе автомобиля
        /// </summary>
        event Action<double?> CarVoltageUpdated;

        /// <summary>
        /// Обновление температуры двигателя
        /// </summary>
        event Action<double?> EngineTemperatureUpdated;

        /// <summary>
        /// Обновление температуры салона
        /// </summary>
        event Action<double?> InCarTemperatureUpdated;

        /// <summary>
        /// Обновление координат автомобиля
        /// </summary>
        event Action<Position> CarPositionUpdated;

        /// <summary>
        /// Обновление даты и времени последнего полученного от автомобиля координат
        /// </summary>
        event Action<DateTime> LastUpdateCarPositionUpdated;

        /// <summary>
        /// Обновление уровня топлива
        /// </summary>
        event Action<FuelValueModel> FuelValueUpdated;

        /// <summary>
        /// Обновление уровня сигнала CЗ
        /// </summary>
        event Action<ushort?> GsmSignalLevelUpdated;

        /// <summary>
        /// Обновление уровня сигнала ГЗ
        /// </summary>
        event Action<ushort?> GpsSignalLevelUpdated;

        /// <summary>
        /// Обновление списка событий
        /// </summary>
        event Action<IEnumerable<HistoryModel>> HistoryListUpdated;

        /// <summary>
        /// Обновление дополнительного списка событий
        /// </summary>
        event Action<IEnumerable<HistoryModel>> ExtendedHistoryListUpdated;

        /// <summary>
        /// Обновление даты и времени последнего Пинга
        /// </summary>
        event Action<DateTime> LastCarPingTimeUpdated;

        /// <summary>
        /// Обновление списка состояний датчиков
        /// </summary>
        event Action<IDictionary<ECarSensorType, SensorState>> SensorsListUpdated;

        /// <summary>
        /// Обновление списка настроек датчиков
        /// </summary>
        event Action<IDictionary<ECarSensorType, SensorLevel>> SensorsLevelsListUpdated;

        /// <summary>
        /// Обновление значения зоны предупреждения для датчика
        /// </summary>
        event Action<ECarSensorType, double> WarningZoneUpdated;

        /// <summary>
        /// Обновление значения основной зоны для датчика
        /// </summary>
        event Action<ECarSensorType, double> MainZoneUpdated;

        /// <summary>
        /// Обновление значения зоны включения двигателя для датчика
        /// </summary>
        event Action<ECarSensorType, double> EngineZoneUpdated;

        /// <summary>
        /// Обновление настроек телефона для голосового уведомления
        /// </summary>
        event Action<string, byte> PhoneVoiceNotificationUpdated;

        /// <summary>
        /// Обновление настроек телефона для смс-уведомления
        /// </summary>
        event Action<string, byte> PhoneSmsNotificationUpdated;

        /// <summary>
        /// Обновление настроек телефона для связи с СТО
        /// </summary>
        event Action<string, byte> PhoneCustomerServiceUpdated;

        /// <summary>
        /// Обновление настроек телефона для канала sms
        /// </summary>
        event Action<string> PhoneGSMChanelNotificationUpdated;

        /// <summary>
        /// Обновление состояния предпускового подогревателя двигателя
        /// </summary>
        event Action<bool> EnginePreheatingStateUpdated;

        /// <summary>
        /// Обновление зажигания
        /// </summary>
        event Action<bool> IgnitionStateUpdated;

        /// <summary>
        /// Обновление состояния капота
        /// </summary>
        event Action<bool> HoodOpenStateUpdated;

        /// <summary>
        /// Обновление состояния багажника
        /// </summary>
        event Action<bool> TrunkOpenStateUpdated;

        /// <summary>
        /// Обновление состояния принудительного включения
        /// </summary>
        event Action<EForceState> ForceStateUpdated;

        /// <summary>
        /// Обновление состояния двери водителя (открыт/закрыт)
        /// </summary>
        event Action<bool> DriverDoorOpenStateChanged;

        /// <summary>
        /// Обновление состояния двери пассажира (открыт/закрыт)
        /// </summary>
        event Action<bool> PassengerDoorOpenStateChanged;

        /// <summary>
        /// Обновление состояния двигателя
        /// </summary>
        event Action<EEngineState> EngineStateUpdated;

        /// <summary>
        /// Обновление состояния блокировки двигателя
        /// </summary>
        event Action<bool> EngineBlockStateUpdated;

        /// <summary>
        /// Сообщение от системы о некорректном запуске двигателя
        /// </summary>
        event Action<byte> StartEngineFailMessageReceived;

        /// <summary>
        /// Обновление состояния 1-го доп. канала
        /// </summary>
        event Action<bool> AdditionalChannel1StateChanged;

        /// <summary>
        /// Обновление состояния 2-го доп. канала
        /// </summary>
        event Action<bool> AdditionalChannel2StateChanged;

        /// <summary>
        /// Обновление состояния 3-го доп. канала
        /// </summary>
        event Action<bool> AdditionalChannel3StateChanged;

        /// <summary>
        /// Обновление состояния Паника
        /// </summary>
        event Action<bool> PanicStateChanged;

        /// <summary>
        /// Обновление состояния сервисного режима
        /// </summary>
        event Action<bool> ServiceModeStateChanged;

        /// <summary>
        /// Обновление состояния АнтиЭвакуации
        /// </summary>
        event Action<bool> AnjStateChanged;

        /// <summary>
        /// Обновление состояния фар
        /// </summary>
        event Action<bool> HeadlightsStateChanged;

        /// <summary>
        /// Raised with the new on or off state of turbo timer mode.
        /// </summary>
        event Action<bool> TurboTimerModeStateUpdated;

        /// <summary>
        /// Raised with the new on or off state of ignition support mode.
        /// </summary>
        event Action<bool> IgnitionSupportModeStateUpdated;

        /// <summary>
        /// Событие обновления состояния соединения с авто 
        /// </summary>
        event Action<bool> CarConnectionStateChanged;

        /// <summary>
        /// Событие обновления валюты
        /// </summary>
        event Action<string> CurrencyChanged;
        /// <summary>
        /// Событие получения доступных функций
        /// </summary>
        event Action<EAvailableSysFunction> AvailableSysFunctionMessageReceived;

        /// <summary>
        /// Событие обновления настроек голосового уведомления
        /// </summary>
        event Action<CallNotificationSettings> CallNotificationSettingsUpdated;

        /// <summary>
        /// Событие обновления настроек SMS уведомления
        /// </summary>
        event Action<SmsNotificationSettings> SmsNotificationSettingsUpdated;

        /// <summary>
        /// Событие обновления задержки до звонка при отоставлении
        /// </summary>
        event Action<byte?> DisarmingNotifyCallDelayUpdated;

        /// <summary>
        /// Событие обновления порогового значения остатка на счете
        /// </summary>
        event Action<ushort?> LowBalanceNotifyValueUpdated;

        /// <summary>
        /// Событие обновления продолжительности работы двигателя согласно расписанию
        /// </summary>
        event Action<EngineWorkDuration> EngineWorkDurationUpdated;

        /// <summary>
        /// Событие обновления настроек автоматического запуска двигателя для прогрева перед поездкой
        /// </summary>
        event Action<EngineRunRangedSetting> WarmUpAutorunSettingsUpdated;

        /// <summary>
        /// Событие обновления настроек автоматического запуска двигателя для охлаждения 
        /// </summary>
        event Action<EngineRunRangedSetting> SaloonCoolingAutorunSettingsUpdated;

        /// <summary>
        /// Событие обновления настроек автоматического запуска двигателя для зарядки аккумулятора
        /// </summary>
        event Action<EngineRunRangedSetting> BatteryChargeAutorunSettingsUpdated;

        /// <summary>
        /// Событие обновления расписани автоматического запуска двигателя
        /// </summary>
        event Action<IList<AutorunEngineScheduleItem>> AutorunScheduleUpdated;

        #region props
        bool CarConnectionEstablished { get; }
        bool ServerConnectionWasEstablished { get; }
        bool IsServerConnectionWorking { get; }
        #endregion props

        /// <summary>
        /// Takes the car and the PIN code. Only ConnectionSuccessfull in the result means the
        /// connection succeeded.
        /// </summary>
        Task<EServerConnectionResult> ConnectAsync(CarInfo carInfo, string pinCode);
        void Disconnect();
        Task ReconnectAsync();
        void StartPing();
        void StopPing();
        void PingImmediatelly();
        /// <summary>
        /// parameter is optional and null by default; commands that need a value receive it as a
        /// string.
        /// </summary>
        void ExecuteCommand(ECarExecuteCommand command, string parameter = null);
        void SendSensors(IEnumerable<Sensor> sensors);
        /// <summary>
        /// The work duration, the three ranged autorun settings and the schedule are all sent
        /// together in one call.
        /// </summary>
        void SendAutomaticEngineStartSettings(EngineWorkDuration eWorkDuration, EngineRunRangedSetting eWarmUpAutorunSetting, EngineRunRangedSetting eSalonCoolingAutorunSetting, EngineRunRangedSetting eBatteryChargeAutorunSetting, IList<AutorunEngineScheduleItem> eAutorunSchedule);
        /// <summary>
        /// The byte delay and the ushort threshold limit these values to 0–255 and 0–65535. The
        /// matching update events report them as nullable.
        /// </summary>
        void SendNotificationSettings(CallNotificationSettings callNotificationSettings, byte disarmingNotifyCallDelay, SmsNotificationSettings smsNotificationSettings, ushort lowBalanceNotifyValue);
    }
}
