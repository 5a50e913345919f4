/*
 * Units a setting value can carry, from percent through to volts.
 */
namespace MagnuM.Enums
{
    public enum ESettingsUnits
    {
        Percent,
        Kilometers,
        Degrees,
        Seconds,
        Currency,
        Minutes,
        Celsius,
        Volts
    }
}
