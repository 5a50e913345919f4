/*
 * Holds three sensitivity levels of a sensor: warning zone, main zone, and main zone with the
 * engine running.
 */
namespace MagnuM.Services.Protocol.Objects
{
    public sealed class SensorLevel
    {
        public double WarningZoneSensitivity { get; internal set; }
        public double MainZoneSensitivity { get; internal set; }
        public double MainZoneWithTheEngineRunningSensitivity { get; internal set; }

        public SensorLevel()
        {
        }
    }
}
