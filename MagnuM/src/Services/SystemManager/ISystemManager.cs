/*
 * Exposes one car's state as read-only properties, covering doors, locks, engine, balance, signal
 * levels, position, sensors and phone lists, alongside the operations that act on the car. It
 * extends both the keyed property store and weak subscription, so views can follow a named
 * property. Its operations parallel IBridgeToSystem's but return plain AOResult instead of
 * AOResult<int>. Sleep and resume become app events, and the interface adds a demo flag, model
 * choice and phone saving.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.Models.AutomaticEngineStart;
using MagnuM.Models.Notifications;
using MagnuM.Objects;
using MagnuM.ViewModels;
using TK.CustomMap;

namespace MagnuM.Services.SystemManager
{
	public interface ISystemManager : IExtendedPropertyChanged, IWeakSubscribable
	{
		bool IsDemo { get; }
		bool ServerConnectionWasEstablished { get; }

		string CarName { get; }

		EModelSystem ModelSystem { get; }
		bool IsDriverDoorOpened { get; }
		bool IsPassengerDoorOpened { get; }
		bool IsHeadlightTurnedOn { get; }
		bool EngineBlocked { get; }
		bool IsHoodOpen { get; }
		bool IsTrunkOpen { get; }
		bool AlarmOn { get; }
		bool CentralLockOpened { get; }
		bool AHJOn { get; }
		bool ServiceModeOn { get; }
		bool AdditionalChannel_1_On { get; }
		bool AdditionalChannel_2_On { get; }
		bool AdditionalChannel_3_On { get; }
		bool IgnitionState { get; }
		EEngineState StateEngine { get; }
		EForceState StateForce { get; }
		bool IgnitionSupportMode { get; }
		string ModelName { get; }
		System.DateTime LastCarPingDateTime { get; }
		double Balance { get; }
		string Currency { get; }
		/// <summary>
		/// The signal levels and the three readings below are nullable, so consumers must handle a
		/// missing value rather than read zero.
		/// </summary>
		ushort? GpsSignalLevel { get; }
		ushort? GsmSignalLevel { get; }
		Position CarPosition { get; }
		System.DateTime LastUpdateCarPosition { get; }
		double? EngineTemperature { get; }
		double? CarVoltage { get; }
		double? SalonTemperature { get; }
		FuelValueModel FuelLevel { get; }
		StartEngineErrorCode StartEngineErrorCode { get; }
		string PhoneNumberGSMChanelNotification { get; }
		/// <summary>
		/// The customer-service, SMS and voice phone properties are arrays, while the GSM channel
		/// phone is a single string. SavePhonesAsync takes new groups as string arrays keyed by
		/// string.
		/// </summary>
		string[] PhoneNumberCustomerService { get; }
		string[] PhoneNumberSMSNotification { get; }
		string[] PhoneNumberVoiceNotification { get; }
		Sensor HitSensor { get; }
		Sensor InclineSensor { get; }
		Sensor MovementSensor { get; }
		Sensor MotionSensor { get; }
		Sensor DimensionSensor { get; }
		Sensor AdditionalSensor { get; }
		bool SavePasswords { get; }
		AdditionalChannelNames AdditionalChannelNames { get; }
		bool EnginePreheating { get; }
		EAvailableSysFunction AvailableSysFunction { get; }
		IEnumerable<HistoryModel> HistoryMessages { get; }
		string PinCode { get; }
		/// <summary>
		/// MapRegion is the only property with a setter, so the current map span can be stored on
		/// the manager.
		/// </summary>
		MapSpan MapRegion { get; set; }

		/// <summary>
		/// The demo flag is chosen at connect time; the model system and model name are optional
		/// and default to null.
		/// </summary>
		Task<AOResult<EServerConnectionResult?>> ConnectAsync(
		    bool isDemo,
		    CarInfo carInfo,
		    string pinCode,
		    EModelSystem? modelSystem = null,
		    string modelName = null);

		void Disconnect();

		void OnAppSleep();
		void OnAppResume();

		Task<AOResult<System.DateTime[]>> LoadActiveTrackingDaysAsync();
		Task<AOResult<RawTracksInfo>> LoadTrackForDayAsync(System.DateTime day);

		/// <summary>
		/// Unlike the bridge's ExecuteCommandAsync, this takes no string parameter and lacks the
		/// Async suffix, though it still returns a Task.
		/// </summary>
		Task<AOResult> ExecuteCommand(ECarExecuteCommand command);

		Task<AOResult> SavePhonesAsync(IDictionary<string, string[]> newPhonesGroups);
		Task<AOResult> SendSensorsAsync(IEnumerable<Sensor> sensors);
		Task<AOResult> SendAutomaticEngineStartSettingsAsync(
		    EngineWorkDuration eWorkDuration,
		    EngineRunRangedSetting eWarmUpAutorunSetting,
		    EngineRunRangedSetting eSalonCoolingAutorunSetting,
		    EngineRunRangedSetting eBatteryChargeAutorunSetting,
		    IList<AutorunEngineScheduleItem> eAutorunSchedule);

		Task<AOResult> SendNotificationSettingsAsync(
		    CallNotificationSettings callNotificationSettings, byte disarmingNotifyCallDelay,
		    SmsNotificationSettings smsNotificationSettings, ushort lowBalanceNotifyValue);
	}
}
