/*
 * Engine autorun kinds coded 1 to 3; the value zero matches no member.
 */
namespace MagnuM.Enums
{
    public enum EAutorunType
    {
        Warming = 0x01,
        Cooling = 0x02,
        ByTime = 0x03
    }
}
