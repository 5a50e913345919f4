/*
 * Repeats a device vibration every 700 ms until StopVibrate clears the flag; a start made while a
 * loop is already running is ignored.
 */
using Plugin.Vibrate;
using Plugin.Vibrate.Abstractions;
using System;
using System.Threading.Tasks;
using MagnuM.Services.Vibration;

namespace MagnuM.Services.VibrationService
{
    public class VibrationService : IVibrationService
    {
        private const int DELAY = 700;

        bool _isVibrating = false;
        int _vibrationId = 0;

        public async void StartVibrate()
        {
            if(_isVibrating)
            {
                return;
            }

            _isVibrating = true;
            // A new id per start makes an old loop, still waiting after a quick stop and restart,
            // exit instead of running alongside the new one.
            var vibrationId = ++_vibrationId;

            IVibrate vibrator = CrossVibrate.Current;

            while(_isVibrating && vibrationId == _vibrationId)
            {
                vibrator.Vibration();
                await Task.Delay(DELAY);
            }
        }

        public void StopVibrate()
        {
            _isVibrating = false;
        }
    }
}
