/*
 * Four flags choosing which events trigger a call: an alarm, the car being unforced, a discharged
 * battery and triggered sensors.
 */
namespace MagnuM.Models.Notifications
{
    public sealed class CallNotificationSettings
    {
        public bool WhenAlarm { get; set; }
        public bool WhenCarUnforced { get; set; }
        public bool WhenBatteryDischarged { get; set; }
        public bool WhenSensorsTriggered { get; set; }
    }
}
