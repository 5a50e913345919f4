/*
 * Backs the notification settings page, which has two accordion items: index 0 holds the voice
 * call notifications and index 1 the SMS notifications. Five system manager properties are
 * subscribed to, and each change is copied into the matching item. OnNavigatedTo also re-reads the
 * disarm alert time and the critical balance threshold. On leaving, both items are read back into
 * call and SMS settings objects and sent together with the two numeric values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models.Notifications;
using MagnuM.Services.SystemManager;
using Prism.Navigation;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class AppSettingNotificationSettingViewModel : BaseViewModel, INavigatedAware
    {
        #region Private menbers
        private readonly INavigationService _navigationService;
        private readonly ISystemManager _systemManager;
        private IList<SettingsNotificationsDetailViewModel> _settings;

        private ICommand _backCommand;
        #endregion

        #region Constructors
        public AppSettingNotificationSettingViewModel(ISystemManager systemManager, INavigationService navigationService)
        {
            _navigationService = navigationService;
            _systemManager = systemManager;
            // Must run before Subscribe, because a callback invoked during subscription indexes
            // Settings[0] or Settings[1].
            InitSettings();
            Subscribe();
        }
        #endregion


        #region Binding properties
        public IList<SettingsNotificationsDetailViewModel> Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value);
        }
        #endregion


        #region Commands
        public ICommand BackCommand => _backCommand ?? (_backCommand = SingleExecutionCommand.FromAsyncFunc(OnBackCommand));
        #endregion

        #region Methods
        public void OnNavigatedTo(NavigationParameters parameters)
        {
            UpdateVoiceNotificationStateAlertDisarm();
            UpdateSMSNotificationStateCriticalBalance();
        }

        public void OnNavigatedFrom(NavigationParameters parameters)
        {
            // The voice settings carry four flags. The SMS settings add low balance and engine
            // autorun flags, matching the Four and Six element counts set in InitSettings.
            var voiceCfg = new CallNotificationSettings
            {
                WhenAlarm = Settings[0].AlarmTriggeredNotifSettingsOn,
                WhenCarUnforced = Settings[0].GuardOffNotifSettingsOn,
                WhenBatteryDischarged = Settings[0].BatteryDischargedNotifSettingsOn,
                WhenSensorsTriggered = Settings[0].WarningSensorZonesTriggeredNotifSettingsOn,
            };
            // Cast to byte here and to ushort for the balance below, matching the byte? and
            // ushort? property types used in Subscribe.
            var voiceAlertTime = (byte)Settings[0].GuardOffNotificationTimeValue;

            var smsCfg = new SmsNotificationSettings
            {
                WhenAlarm = Settings[1].AlarmTriggeredNotifSettingsOn,
                WhenCarUnforced = Settings[1].GuardOffNotifSettingsOn,
                WhenBatteryDischarged = Settings[1].BatteryDischargedNotifSettingsOn,
                WhenLowCashBalance = Settings[1].CriticalBalanceNotifSettingsOn,
                WhenEngineAutorunOccured = Settings[1].EngineStartupNotifSettingsOn,
                WhenSensorsTriggered = Settings[1].WarningSensorZonesTriggeredNotifSettingsOn,
            };
            var smsCriticalBalanceValue = (ushort)Settings[1].CriticalBalanceValue;

            // Not awaited; the send is only started as the page is left.
            _systemManager.SendNotificationSettingsAsync(voiceCfg, voiceAlertTime, smsCfg, smsCriticalBalanceValue);
        }

        private void InitSettings()
        {
            // The two numeric constructor arguments are passed unchanged to each item. The Update
            // methods fall back to the item's MinimalValue when no value is stored.
            Settings = new List<SettingsNotificationsDetailViewModel>()
            {
                new SettingsNotificationsDetailViewModel(1, 15)
                {
                    Title = Resources.Strings.General.VoiceNotification,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorSunYellow"),
                    ImageSource = "phones_voice",
                    NotificationType = ENotificationType.Voice,
                    NotificationUnits = ESettingsUnits.Seconds,
                    NotificationSettingsCount = EAccordionElementCount.Four,
                },
                new SettingsNotificationsDetailViewModel(10, 1000)
                {
                    Title = Resources.Strings.General.SMSNotification,
                    MarkerColor = StyleManager.GetAppResource<Color>("AccordionMarckerColorGreenyBlue"),
                    ImageSource = "phones_sms",
                    NotificationType = ENotificationType.SMS,
                    NotificationUnits = ESettingsUnits.Currency,
                    NotificationSettingsCount = EAccordionElementCount.Six,

                }
            };
        }

        private Task OnBackCommand()
        {
            return _navigationService.GoBackAsync();
        }

        private void Subscribe()
        {
            // Each callback except the Currency one ignores its argument and re-reads the property
            // inside its update method.
            _systemManager.WeakSubscribeToExtProperty<CallNotificationSettings>("NotificationCall", prop => UpdateVoiceNotificationStateCall());
            _systemManager.WeakSubscribeToExtProperty<byte?>("NotificationAlertDisarm", prop => UpdateVoiceNotificationStateAlertDisarm());

            _systemManager.WeakSubscribeToExtProperty<SmsNotificationSettings>("NotificationSMS", prop => UpdateSMSNotificationStateSMS());
            _systemManager.WeakSubscribeToExtProperty<ushort?>("NotificationAlertCriticalBalance", prop => UpdateSMSNotificationStateCriticalBalance());
            // Uses the passed value directly instead of re-reading the property.
            _systemManager.WeakSubscribeToExtProperty<string>("Currency", prop => { Settings[1].CriticalBalanceCurrency = prop; });
        }

        private void UpdateVoiceNotificationStateCall()
        {
            var cfg = _systemManager.GetProperty<CallNotificationSettings>("NotificationCall");

            // A null configuration leaves the toggles as they are.
            if (cfg != null)
            {
                Settings[0].AlarmTriggeredNotifSettingsOn = cfg.WhenAlarm;
                Settings[0].GuardOffNotifSettingsOn = cfg.WhenCarUnforced;
                Settings[0].BatteryDischargedNotifSettingsOn = cfg.WhenBatteryDischarged;
                Settings[0].WarningSensorZonesTriggeredNotifSettingsOn = cfg.WhenSensorsTriggered;
            }
        }


        private void UpdateVoiceNotificationStateAlertDisarm()
        {
            var vlAlert = _systemManager.GetProperty<byte?>("NotificationAlertDisarm");
            // When no disarm time is stored, the item shows its MinimalValue instead.
            Settings[0].GuardOffNotificationTimeValue = vlAlert ?? Settings[0].MinimalValue;

        }

        private void UpdateSMSNotificationStateSMS()
        {
            var cfg = _systemManager.GetProperty<SmsNotificationSettings>("NotificationSMS");

            if (cfg != null)
            {
                Settings[1].AlarmTriggeredNotifSettingsOn = cfg.WhenAlarm;
                Settings[1].GuardOffNotifSettingsOn = cfg.WhenCarUnforced;
                Settings[1].BatteryDischargedNotifSettingsOn = cfg.WhenBatteryDischarged;
                Settings[1].CriticalBalanceNotifSettingsOn = cfg.WhenLowCashBalance;
                Settings[1].EngineStartupNotifSettingsOn = cfg.WhenEngineAutorunOccured;
                Settings[1].WarningSensorZonesTriggeredNotifSettingsOn = cfg.WhenSensorsTriggered;
            }
        }
        private void UpdateSMSNotificationStateCriticalBalance()
        {
            var vlAlert = _systemManager.GetProperty<ushort?>("NotificationAlertCriticalBalance");
            // A missing threshold falls back to MinimalValue. OnNavigatedFrom then sends that
            // fallback if the user leaves without changing it.
            Settings[1].CriticalBalanceValue = vlAlert ?? Settings[1].MinimalValue;
        }
        #endregion
    }
}
