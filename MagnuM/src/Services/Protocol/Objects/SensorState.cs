/*
 * Immutable snapshot of whether a sensor's main zone and warning zone are each on, fixed at
 * construction.
 */
namespace MagnuM.Services.Protocol.Objects
{
    public class SensorState
    {
        public bool MainZoneOn { get; private set; }
        public bool WarningZoneOn { get; private set; }

        public SensorState(bool mainZoneOn, bool warningZoneOn)
        {
            MainZoneOn = mainZoneOn;
            WarningZoneOn = warningZoneOn;
        }
    }
}
