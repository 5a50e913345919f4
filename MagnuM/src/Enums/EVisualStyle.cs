/*
 * Visual styles; Default is an alias of Light, and both have the value 0.
 */
namespace MagnuM.Enums
{
    public enum EVisualStyle
    {
        Default = Light,
        Light = 0,
    }
}
