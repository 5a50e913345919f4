/*
 * System model codes numbered 0 through 16 in declaration order, from M10 to MH880.
 */
namespace MagnuM.Enums
{
    public enum EModelSystem
    {
        M10 = 0,
        M20 = 1,
        S10 = 2,
        S20 = 3,
        S40 = 4,
        S80 = 5,
        iL10 = 6,
        iL20 = 7,
        iX10 = 8,
        iX20 = 9,
        iS40 = 10,
        iS80 = 11,
        MH830 = 12,
        MH840 = 13,
        MH845 = 14,
        MH860 = 15,
        MH880 = 16
    }
}
