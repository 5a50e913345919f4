/*
 * Simulates a connected car for demo mode by writing named values into the property store
 * inherited from ObservableObjectStub. ConnectAsync fills in a fixed starting state and then
 * starts a background loop that changes readings and rotates an open door or panel every five
 * seconds. Commands, sensor uploads and settings uploads each wait half a second, write the
 * matching properties and report ALL_OK. Disconnect, SleepSystem and ResumeSystem steer the loop
 * through the shared _demoMode field and drive the vibration service that follows the alarm.
 * Unforce and CancelReforce share one CancellationTokenSource that controls a pending return to
 * the Forced state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models.AutomaticEngineStart;
using MagnuM.Models;
using MagnuM.Models.Notifications;
using MagnuM.Resources.Strings;
using MagnuM.ViewModels;
using MagnuM.Services.Vibration;
using MagnuM.Objects;
using MagnuM.ProjConstants;
using MagnuM.Services.SystemModelSwitch;
using TK.CustomMap;

namespace MagnuM.Services.SystemManager
{
	public class BridgeToSystemDemo : ObservableObjectStub, IBridgeToSystem
	{
		/// <summary>
		/// Milliseconds between simulation ticks. It is also the wait before the first tick, so
		/// randomized values first appear five seconds after ConnectAsync.
		/// </summary>
		private const int SIMULATION_DELAY = 5_000;

		/// <summary>
		/// Property names the loop rotates through. The static constructor fills the queue before
		/// any instance exists, which the _prevPartName initializer depends on because it peeks at
		/// the front.
		/// </summary>
		private static readonly Queue<string> CAR_PART_NAMES = new Queue<string>();

	
		private readonly Random _rnd = new Random();

		/// <summary>
		/// Starts as the front name, so the first tick clears and then reopens the driver door.
		/// After that it holds the part opened on the previous tick.
		/// </summary>
		private string _prevPartName = CAR_PART_NAMES.Peek();
		/// <summary>
		/// Holds the token for the pending reforce delay. Each Unforce replaces it, and
		/// CancelReforce cancels it.
		/// </summary>
		private CancellationTokenSource _reforceCanelationTokenSource;
		private readonly ISystemModelSwitchService _systemModelSwitchService;

		private readonly IVibrationService _vibrationService;

		/// <summary>
		/// Defaults to Stopped, so no loop runs before ConnectAsync sets Working. The loop reads
		/// this value on every check.
		/// </summary>
		private DemoMode _demoMode;
		/// <summary>
		/// Generation counter. Each new loop increments it and keeps its own copy, and a loop whose
		/// copy no longer matches leaves at its next check.
		/// </summary>
		private int _simulationId;


		static BridgeToSystemDemo()
		{
			// The order of enqueueing sets the order in which the parts open.
			CAR_PART_NAMES.Enqueue("IsDriverDoorOpened");
			CAR_PART_NAMES.Enqueue("IsPassengerDoorOpened");
			CAR_PART_NAMES.Enqueue("IsHoodOpen");
			CAR_PART_NAMES.Enqueue("IsTrunkOpen");
		}


		public BridgeToSystemDemo(IExtendedPropertyChanged realObservableObject,
			ISystemModelSwitchService systemModelSwitchService,
			IVibrationService vibrationService) : base(realObservableObject)
		{
			_systemModelSwitchService = systemModelSwitchService;
			_vibrationService = vibrationService;
		}

		/// <summary>
		/// Becomes true only at the end of ConnectAsync and false again in Disconnect.
		/// </summary>
		public bool ServerConnectionWasEstablished { get; private set; }

		public string CarName => General.Demo;

		public EModelSystem ModelSystem => GetProperty<EModelSystem>(SP.ModelSystem);
		public string ModelName => GetProperty<string>(SP.ModelName);

		/// <summary>
		/// Waits half a second to imitate a connection, seeds every displayed value, starts the
		/// loop and always reports ConnectionSuccessfull.
		/// </summary>
		public async Task<AOResult<EServerConnectionResult?>> ConnectAsync(CarInfo carInfo, string pinCode)
		{
			await Task.Delay(500);


			SetProperty("LastCarPingDateTime", DateTime.Now);

			SetProperty("AdditionalChannel_2_On", true);
			SetProperty("AdditionalChannel_3_On", true);
			SetProperty("AHJOn", true);

			SetProperty<EEngineState>("StateEngine", EEngineState.Stopped);
			SetProperty<EForceState>("StateForce", EForceState.Unforced);
			SetProperty("EnginePreheating", true);

			SetProperty<ushort?>("GsmSignalLevel", 3);
			SetProperty<ushort?>("GpsSignalLevel", 2);
			SetProperty("Balance", 120d);
			SetProperty<double?>("CarVoltage", 13.8d);
			SetProperty<double?>("SalonTemperature", 22d);

			SetProperty("FuelLevel", new FuelValueModel { FuelValue = 90d, UnitMeasurement = EFuelUnitMeasurement.Liters });
			SetProperty("EngineTemperature", 60d);
			// Builds the history for the ModelSystem value already held in the store. Whether the
			// entries get dates depends on that model's features.
			SetProperty<IEnumerable<HistoryModel>>("HistoryMessages", GetDemoHistory(GetProperty<EModelSystem>("ModelSystem")));

			SetProperty("CarPosition", new Position(48.4551834730361, 35.0347685255845));
			SetProperty("LastUpdateCarPosition", DateTime.Now);

			SetProperty("PhoneNumberVoiceNotification", new[] { "+380000000001", "+380000000002", "+380000000003" });
			SetProperty("PhoneNumberSMSNotification", new[] { "+380000000004", "+380000000002", "+380000000005" });

			// A model with the SystemApiV2 feature gets a single customer-service entry padded
			// with empty strings. That branch sets no GSM-channel notification number.
			if (_systemModelSwitchService.GetIsModelFeature(GetProperty<EModelSystem>("ModelSystem"), EModelFeature.SystemApiV2))
			{
				SetProperty("PhoneNumberCustomerService", new[] { "*111", "", "" });
			}
			else
			{
				SetProperty("PhoneNumberCustomerService", new[] { "*111", "*145*1*", "*145*1*1*" });
				SetProperty("PhoneNumberGSMChanelNotification", "+380000000005");
			}

			// Set to Working before the loop starts, because the loop ends at its first check when
			// the mode is Stopped.
			_demoMode = DemoMode.Working;
			// Not awaited. The async void method returns at its first await, so ConnectAsync goes
			// on at once while the loop keeps running in the background.
			SimulatDataChanges();

			var result = new AOResult<EServerConnectionResult?>();
			result.SetSuccess(EServerConnectionResult.ConnectionSuccessfull);

			ServerConnectionWasEstablished = true;

			return result;
		}


		/// <summary>
		/// Fire-and-forget loop started by ConnectAsync. It runs until Disconnect sets Stopped and
		/// only checks the mode every SIMULATION_DELAY, so a stop or pause takes effect up to five
		/// seconds late. Calling ConnectAsync again ends a running loop at its next check.
		/// </summary>
		private async void SimulatDataChanges()
		{
			// Taking a new generation here makes any earlier loop fail the simulationId check on
			// its next pass.
			var simulationId = ++_simulationId;
			await Task.Delay(SIMULATION_DELAY);
			while (_demoMode != DemoMode.Stopped && simulationId == _simulationId)
			{
				// Pausing skips the updates but keeps the loop alive, so ResumeSystem continues
				// the same loop instead of starting a new one.
				if (_demoMode == DemoMode.Paused)
				{
					await Task.Delay(SIMULATION_DELAY);
					continue;
				}

				SetProperty("LastCarPingDateTime", DateTime.Now);

				// Next(32) yields 0 to 31 for GSM, and Next(15) yields 0 to 14 for GPS.
				SetProperty<ushort?>("GsmSignalLevel", (ushort)_rnd.Next(32));
				SetProperty<ushort?>("GpsSignalLevel", (ushort)_rnd.Next(15));
				// Salon temperature falls in [-10, 30). For example, a NextDouble of 0.5 gives 40
				// × 0.5 − 10 = 10 degrees.
				SetProperty<double?>("SalonTemperature", (40d * _rnd.NextDouble()) - 10d);
				// Engine temperature falls in [60, 100), and the voltage on the next line falls in
				// [0, 20).
				SetProperty("EngineTemperature", 60d + 40d * _rnd.NextDouble());
				SetProperty<double?>("CarVoltage", 20d * _rnd.NextDouble());

				// Balance drops by up to 5 per tick and is clamped at zero. The tick after it
				// reaches zero resets it to 120. For example, 3.2 − 4.1 gives 0, and the next tick
				// sets 120.
				if (GetProperty<double>("Balance") == 0d)
				{
					SetProperty("Balance", 120d);
				}
				else
				{
					var balance = GetProperty<double>("Balance") - _rnd.NextDouble() * 5d;
					if (balance < 0d)
						balance = 0d;

					SetProperty("Balance", balance);
				}

				var oldValue = GetProperty<FuelValueModel>("FuelLevel");
				// Fuel drops by one litre per tick. Starting from 90 it reaches 0 after 90 ticks,
				// the next tick computes −1, and fuel resets to 90.
				var fuelValue = oldValue.FuelValue - 1d;
				if (fuelValue < 0d)
					fuelValue = 90d;

				SetProperty(
					"FuelLevel",
					new FuelValueModel { FuelValue = fuelValue, UnitMeasurement = EFuelUnitMeasurement.Liters }
				);

				// Door rotation: clear the previously opened part, open the part now at the front,
				// remember it and put it at the back. With four names exactly one part is shown
				// open per tick, cycling driver door, passenger door, hood, trunk. The queue is
				// static, so every instance advances the same rotation.
				SetProperty(_prevPartName, false);
				SetProperty(CAR_PART_NAMES.Peek(), true);
				_prevPartName = CAR_PART_NAMES.Dequeue();
				CAR_PART_NAMES.Enqueue(_prevPartName);

				await Task.Delay(SIMULATION_DELAY);
			}
		}

		/// <summary>
		/// Stops the loop at its next check, stops any alarm vibration and marks the connection as
		/// closed.
		/// </summary>
		public void Disconnect()
		{
			_demoMode = DemoMode.Stopped;
			_vibrationService.StopVibrate();
			ServerConnectionWasEstablished = false;
		}

		/// <summary>
		/// Pauses the loop and silences vibration but leaves AlarmOn unchanged, so ResumeSystem can
		/// restart the vibration.
		/// </summary>
		public void SleepSystem()
		{
			_demoMode = DemoMode.Paused;
			_vibrationService.StopVibrate();
		}

		/// <summary>
		/// Resumes the paused loop. Vibration restarts only if the alarm is still marked on.
		/// </summary>
		public void ResumeSystem()
		{
			_demoMode = DemoMode.Working;
			if (GetProperty<bool>("AlarmOn"))
				_vibrationService.StartVibrate();
		}

		/// <summary>
		/// Returns nine fixed days counted back from now, including today. The array is not in date
		/// order.
		/// </summary>
		public async Task<AOResult<DateTime[]>> LoadActiveTrackingDaysAsync()
		{
			await Task.Delay(500);
			var result = new AOResult<DateTime[]>();
			result.SetSuccess(
				new[]
				{
					DateTime.Now,
					DateTime.Now.AddDays(-2),
					DateTime.Now.AddDays(-3),
					DateTime.Now.AddDays(-4),
					DateTime.Now.AddDays(-15),
					DateTime.Now.AddDays(-9),
					DateTime.Now.AddDays(-11),
					DateTime.Now.AddDays(-12),
					DateTime.Now.AddDays(-13)
				}
			);
			return result;
		}

		/// <summary>
		/// Returns one track of six points, timed relative to now: start two hours ago, a stop 1.5
		/// hours ago, parking 45 minutes ago and finish now. The two Track points carry only a
		/// position.
		/// </summary>
		public async Task<AOResult<RawTracksInfo>> LoadTrackForDayAsync(DateTime day)
		{
			await Task.Delay(500);
			var result = new AOResult<RawTracksInfo>();
			var dateTime = DateTime.Now;
			result.SetSuccess(
				new RawTracksInfo
				{
					Tracks = new List<MapPointModel[]>
					{
						new[]
						{
							new MapPointModel
							{
								PointType = EMapPointType.Start,
								Time = dateTime.AddHours(-2),
								MainPower = 12d,
								SparePower = 4.2d,
								Satellites = 14,
								Position = new Position(48.4497524678246, 35.0311332356964)
							},
							new MapPointModel
							{
								PointType = EMapPointType.Track,
								Position = new Position(48.4505805514178, 35.0292237904991)
							},
							new MapPointModel
							{
								PointType = EMapPointType.Stopping,
								Time = dateTime.AddHours(-1.5d),
								MainPower = 12d,
								SparePower = 4.2d,
								Satellites = 14,
								Fuel = 40d,
								Position = new Position(48.4522637597197, 35.0313613207353)
							},
							new MapPointModel
							{
								PointType = EMapPointType.Parking,
								Time = dateTime.AddHours(-0.75d),
								MainPower = 12d,
								SparePower = 4.2d,
								Satellites = 14,
								Position = new Position(48.4551834730361, 35.0347685255845)
							},
							new MapPointModel
							{
								PointType = EMapPointType.Track,
								Position = new Position(48.4559018810122, 35.0330794011351)
							},
							new MapPointModel
							{
								PointType = EMapPointType.Finish,
								Time = dateTime,
								Speed = 15d,
								MainPower = 12d,
								SparePower = 4.2d,
								Satellites = 14,
								Fuel = 40d,
								Position = new Position(48.4588728150882, 35.0367514109143)
							}
						}
					}
				}
			);
			return result;
		}


		/// <summary>
		/// Each case writes the properties that a real car would report after the command. A
		/// command with no case changes nothing, and every path reports ALL_OK after the delay.
		/// </summary>
		public async Task<AOResult<int>> ExecuteCommandAsync(ECarExecuteCommand command, string parameter = null)
		{
			// Вот так тупо, чтобы в эмуляции данных было видно задержку передачи данных.
			// В реальной модели - это очередь передачи данных на сервер.
			await Task.Delay(500);

			switch (command)
			{
				case ECarExecuteCommand.AlarmOn:
					SetProperty("AlarmOn", true);
					_vibrationService.StartVibrate();
					break;
				case ECarExecuteCommand.AlarmOff:
					SetProperty("AlarmOn", false);
					_vibrationService.StopVibrate();
					break;
				case ECarExecuteCommand.AHJOn:
					SetProperty("AHJOn", true);
					break;
				case ECarExecuteCommand.AHJOff:
					SetProperty("AHJOn", false);
					break;
				// Blocking also forces the engine state to Stopped, while unblocking leaves the
				// engine state as it is.
				case ECarExecuteCommand.BlockEngine:
					SetProperty("EngineBlocked", true);
					SetProperty<EEngineState>("StateEngine", EEngineState.Stopped);
					break;
				case ECarExecuteCommand.UnblockEngine:
					SetProperty("EngineBlocked", false);
					break;
				case ECarExecuteCommand.AdditionalChannel_1_On:
					SetProperty("AdditionalChannel_1_On", true);
					break;
				case ECarExecuteCommand.AdditionalChannel_1_Off:
					SetProperty("AdditionalChannel_1_On", false);
					break;
				case ECarExecuteCommand.AdditionalChannel_2_On:
					SetProperty("AdditionalChannel_2_On", true);
					break;
				case ECarExecuteCommand.AdditionalChannel_2_Off:
					SetProperty("AdditionalChannel_2_On", false);
					break;
				case ECarExecuteCommand.AdditionalChannel_3_On:
					SetProperty("AdditionalChannel_3_On", true);
					break;
				case ECarExecuteCommand.AdditionalChannel_3_Off:
					SetProperty("AdditionalChannel_3_On", false);
					break;
				case ECarExecuteCommand.ServiceModeOn:
					SetProperty("ServiceModeOn", true);
					break;
				case ECarExecuteCommand.ServiceModeOff:
					SetProperty("ServiceModeOn", false);
					break;
				// Flashes the headlights for one second as visible confirmation. The task
				// completes only after the flash ends.
				case ECarExecuteCommand.Force:
					SetProperty("IsHeadlightTurnedOn", true);
					SetProperty<EForceState>("StateForce", EForceState.Forced);
					await Task.Delay(1_000);
					SetProperty("IsHeadlightTurnedOn", false);
					break;
				// Unforce starts the reforce timer before the one-second flash, so the flash time
				// counts toward the reforce delay.
				case ECarExecuteCommand.Unforce:
					SetProperty("IsHeadlightTurnedOn", true);
					Unforce();
					await Task.Delay(1_000);
					SetProperty("IsHeadlightTurnedOn", false);
					break;
				case ECarExecuteCommand.OpenCentralLock:
					SetProperty("CentralLockOpened", true);
					break;
				case ECarExecuteCommand.CloseCentralLock:
					SetProperty("CentralLockOpened", false);
					break;
				case ECarExecuteCommand.StartEngine:
					SetProperty("IsHeadlightTurnedOn", true);
					SetProperty<EEngineState>("StateEngine", EEngineState.Started);
					await Task.Delay(1_000);
					SetProperty("IsHeadlightTurnedOn", false);
					break;
				case ECarExecuteCommand.StopEngine:
					SetProperty<EEngineState>("StateEngine", EEngineState.Stopped);
					break;
				// Ends the window opened by Unforce, so the car stays unforced.
				case ECarExecuteCommand.CancelReforce:
					CancelReforce();
					break;
				case ECarExecuteCommand.EnginePreheatingOn:
					SetProperty("EnginePreheating", true);
					break;
				case ECarExecuteCommand.EnginePreheatingOff:
					SetProperty("EnginePreheating", false);
					break;
			}

			var result = new AOResult<int>();
			result.SetSuccess(AppConstants.ALL_OK);
			return result;
		}

		public async Task<AOResult<int>> SendSensorsAsync(IEnumerable<Sensor> sensors)
		{
			// Вот так тупо, чтобы в эмуляции данных было видно задержку передачи данных.
			// В реальной модели - это очередь передачи данных на сервер.
			await Task.Delay(500);

			// Each sensor is stored under the property name mapped from its Type, so a later
			// sensor of the same type overwrites an earlier one.
			foreach (var sensor in sensors)
				SetProperty(SP.SENSOR_TYPE_NAMES[sensor.Type], sensor);

			var result = new AOResult<int>();
			result.SetSuccess(AppConstants.ALL_OK);
			return result;
		}

		public async Task<AOResult<int>> SendAutomaticEngineStartSettingsAsync(
			EngineWorkDuration eWorkDuration,
			EngineRunRangedSetting eWarmUpAutorunSetting,
			EngineRunRangedSetting eSalonCoolingAutorunSetting,
			EngineRunRangedSetting eBatteryChargeAutorunSetting,
			IList<AutorunEngineScheduleItem> eAutorunSchedule)
		{
			// Вот так тупо, чтобы в эмуляции данных было видно задержку передачи данных.
			// В реальной модели - это очередь передачи данных на сервер.
			await Task.Delay(500);

			// Settings are stored under keys that differ from the parameter names. For example,
			// the warm-up setting goes to EngineWarmUp and the schedule to ScheduledList.
			SetProperty(nameof(EngineWorkDuration), eWorkDuration);
			SetProperty("EngineWarmUp", eWarmUpAutorunSetting);
			SetProperty("SalonCooling", eSalonCoolingAutorunSetting);
			SetProperty("BatteryCharge", eBatteryChargeAutorunSetting);
			SetProperty("ScheduledList", eAutorunSchedule);

			var result = new AOResult<int>();
			result.SetSuccess(AppConstants.ALL_OK);
			return result;
		}

		public async Task<AOResult<int>> SendNotificationSettingsAsync(
			CallNotificationSettings callNotificationSettings,
			byte disarmingNotifyCallDelay,
			SmsNotificationSettings smsNotificationSettings,
			ushort lowBalanceNotifyValue)
		{
			// Вот так тупо, чтобы в эмуляции данных было видно задержку передачи данных.
			// В реальной модели - это очередь передачи данных на сервер.
			await Task.Delay(500);

			// The four notification settings each go to their own store key, as passed in.
			SetProperty("NotificationCall", callNotificationSettings);
			SetProperty("NotificationAlertDisarm", disarmingNotifyCallDelay);
			SetProperty("NotificationSMS", smsNotificationSettings);
			SetProperty("NotificationAlertCriticalBalance", lowBalanceNotifyValue);

			var result = new AOResult<int>();
			result.SetSuccess(AppConstants.ALL_OK);
			return result;
		}

		/// <summary>
		/// Leaves the car UnforcedWithCancel and schedules a return to Forced after 30 seconds
		/// unless CancelReforce runs first. A second Unforce cancels the earlier delay before
		/// replacing the token source.
		/// </summary>
		private void Unforce()
		{
			SetProperty<EForceState>("StateForce", EForceState.UnforcedWithCancel);
			_reforceCanelationTokenSource?.Cancel();
			_reforceCanelationTokenSource = new CancellationTokenSource();
			// ContinueWith also runs when the delay is cancelled, which is why the continuation
			// checks IsCanceled before setting Forced.
			Task.Delay(AppConstants.REFORCE_TIME, _reforceCanelationTokenSource.Token).ContinueWith(task =>
			{
				if (task.IsCanceled) return;
				SetProperty<EForceState>("StateForce", EForceState.Forced);
			});
		}

		/// <summary>
		/// Cancels any pending reforce and sets plain Unforced rather than UnforcedWithCancel. With
		/// no earlier Unforce the token source is null, and only the state is set.
		/// </summary>
		private void CancelReforce()
		{
			_reforceCanelationTokenSource?.Cancel();
			SetProperty<EForceState>("StateForce", EForceState.Unforced);
		}

		/// <summary>
		/// Builds twelve Alarming entries, one for each listed description type, ending with
		/// Undefined.
		/// </summary>
		private HistoryModel[] GetDemoHistory(EModelSystem modelSystem)
		{
			var result = new HistoryModel[]
			{
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Skew },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Kick },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Additional },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Movement },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Move },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Hood },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Door },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Trunk },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.AkumOff },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Ignition },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Drag },
				new() { Type = EHistoryType.Alarming, DescriptionType = EHistoryDescriptionType.Undefined }
			};

			// Models without the HasMessageTypes feature get the entries back with no date set
			// here. Models with it get every entry stamped with the current time.
			if (!_systemModelSwitchService.GetIsModelFeature(modelSystem, EModelFeature.HasMessageTypes))
				return result;

			foreach (var item in result)
			{
				item.Date = null;
				item.Date = DateTime.Now;
			}

			return result;
		}


		/// <summary>
		/// Run state of the simulation loop: Stopped ends it, Paused idles it and Working updates
		/// the values.
		/// </summary>
		private enum DemoMode
		{
			Stopped,
			Working,
			Paused
		}
	}
}
