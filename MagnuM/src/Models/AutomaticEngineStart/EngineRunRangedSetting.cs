/*
 * Pairs an on-threshold and an off-threshold, each with its own flag saying whether it applies.
 */
namespace MagnuM.Models.AutomaticEngineStart
{
    public sealed class EngineRunRangedSetting
    {
        public bool IsOnRangeActive { get; set; }
        public float OnRangeValue { get; set; }
        public bool IsOffRangeActive { get; set; }
        public float OffRangeValue { get; set; }
    }
}
