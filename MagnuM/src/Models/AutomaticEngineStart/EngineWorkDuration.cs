/*
 * An on/off flag plus a byte-sized duration value, so the value ranges from 0 to 255.
 */
namespace MagnuM.Models.AutomaticEngineStart
{
    public sealed class EngineWorkDuration
    {
        public bool EngineWorkDurationOn { get; set; }
        public byte EngineWorkDurationValue { get; set; }
    }
}
