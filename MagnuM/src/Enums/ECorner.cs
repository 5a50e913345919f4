/*
 * Corner flags, one bit each; AllCorners sets the low 32 bits, which covers all four.
 */
using System;

namespace MagnuM.Enums
{
    [Flags]
    public enum ECorner : ulong
    {
        TopLeft = 1UL,
        TopRight = 2UL,
        BottomLeft = 4UL,
        BottomRight = 8UL,
        AllCorners = 4294967295UL, // 0xFFFFFFFF
    }
}
