/*
 * Six flags choosing which events trigger an SMS, which adds low cash balance and engine autorun
 * to the four events that can trigger a call.
 */
namespace MagnuM.Models.Notifications
{
    public sealed class SmsNotificationSettings
    {
        public bool WhenAlarm { get; set; }
        public bool WhenCarUnforced { get; set; }
        public bool WhenBatteryDischarged { get; set; }
        public bool WhenLowCashBalance { get; set; }
        public bool WhenEngineAutorunOccured { get; set; }
        public bool WhenSensorsTriggered { get; set; }
    }
}
