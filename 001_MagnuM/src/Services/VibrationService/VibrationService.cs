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

        public async void StartVibrate()
        {
            if(_isVibrating)
            {
                return;
            }

            _isVibrating = true;

            IVibrate vibrator = CrossVibrate.Current;

            while(_isVibrating)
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
