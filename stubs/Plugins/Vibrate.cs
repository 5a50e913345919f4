// Stand-in for Plugin.Vibrate: prints a line for each vibration.
using System;
using Plugin.Vibrate.Abstractions;

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration();
    }
}

namespace Plugin.Vibrate
{
    public static class CrossVibrate
    {
        public static IVibrate Current { get; } = new VibrateImplementation();

        private class VibrateImplementation : IVibrate
        {
            public void Vibration()
            {
                Console.WriteLine("Vibrate");
            }
        }
    }
}
