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
	/// <summary>
	/// App-facing manager that also lets views subscribe weakly to its keyed properties.
	/// </summary>
	public interface ISystemManager : IExtendedPropertyChanged, IWeakSubscribable
	{
		bool IsDemo { get; }
		bool ServerConnectionWasEstablished { get; }

		string CarName { get; }

		/// <summary>
		/// The demo flag is chosen at connect time; the model and system name are optional and
		/// default to null.
		/// </summary>
		Task<AOResult<EServerConnectionResult?>> ConnectAsync(
		    bool isDemo,
		    CarInfo carInfo,
		    string pinCode,
		    EModelSystem? modelSystem = null,
		    string systemName = null);

		void Disconnect();

		/// <summary>
		/// These are meant to be called from the app's sleep and resume lifecycle events.
		/// </summary>
		void OnAppSleep();
		void OnAppResume();

		Task<AOResult<System.DateTime[]>> LoadActiveTrackingDaysAsync();
		Task<AOResult<RawTracksInfo>> LoadTrackForDayAsync(System.DateTime day);

		/// <summary>
		/// Unlike the bridge, this returns a plain result with no int payload and accepts no
		/// command parameter.
		/// </summary>
		Task<AOResult> ExecuteCommand(ECarExecuteCommand command);

		/// <summary>
		/// Phone numbers are grouped by a string key, and each group holds an array of numbers.
		/// </summary>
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
