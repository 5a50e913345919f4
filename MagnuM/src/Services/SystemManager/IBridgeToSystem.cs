/*
 * Defines the low-level link to one car's system: connect with a car and PIN, disconnect, pause or
 * resume, load tracking days and tracks, and send commands and settings. The send methods return
 * AOResult<int>. The interface also carries the keyed property store, so state read from the
 * system can be exposed by key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.Models.AutomaticEngineStart;
using MagnuM.Models.Notifications;
using MagnuM.Objects;
using MagnuM.ViewModels;

namespace MagnuM.Services.SystemManager
{
	public interface IBridgeToSystem : IExtendedPropertyChanged
	{
		bool ServerConnectionWasEstablished { get; }
		string CarName { get; }

		/// <summary>
		/// The connection result inside AOResult is nullable, so a call can finish without any
		/// EServerConnectionResult value.
		/// </summary>
		Task<AOResult<EServerConnectionResult?>> ConnectAsync(CarInfo carInfo, string pinCode);
		void Disconnect();

		void SleepSystem();
		void ResumeSystem();

		Task<AOResult<DateTime[]>> LoadActiveTrackingDaysAsync();
		Task<AOResult<RawTracksInfo>> LoadTrackForDayAsync(DateTime day);

		/// <summary>
		/// The string parameter is optional and defaults to null for commands that need no
		/// argument.
		/// </summary>
		Task<AOResult<int>> ExecuteCommandAsync(ECarExecuteCommand command, string parameter = null);

		Task<AOResult<int>> SendSensorsAsync(IEnumerable<Sensor> sensors);

		Task<AOResult<int>> SendAutomaticEngineStartSettingsAsync(
		    EngineWorkDuration eWorkDuration,
		    EngineRunRangedSetting eWarmUpAutorunSetting,
		    EngineRunRangedSetting eSalonCoolingAutorunSetting,
		    EngineRunRangedSetting eBatteryChargeAutorunSetting,
		    IList<AutorunEngineScheduleItem> eAutorunSchedule);

		/// <summary>
		/// The call delay is a byte and the low-balance value a ushort, so callers must fit them in
		/// 0–255 and 0–65535.
		/// </summary>
		Task<AOResult<int>> SendNotificationSettingsAsync(
		    CallNotificationSettings callNotificationSettings,
		    byte disarmingNotifyCallDelay,
		    SmsNotificationSettings smsNotificationSettings,
		    ushort lowBalanceNotifyValue);
	}
}
