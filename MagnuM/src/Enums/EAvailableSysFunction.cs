/*
 * Bit flags for car system functions, one bit each, from StartEngine at 0x80 down to AlarmControl
 * at 0x01. For example, the mask 0xA0 means StartEngine plus BlockEngine.
 */
using System;

namespace MagnuM.Enums
{
    /// <summary>
    /// Доступные системные функции в автомобиле
    /// </summary>
    [Flags]
    public enum EAvailableSysFunction
    {
        StartEngine = 0x1 << 7,
        OpenTrunk = 0x01 << 6,
        BlockEngine = 0x01 << 5,
        StartingPreheater = 0x01 << 4,
        AdditionalChannel_1 = 0x01 << 3,
        AdditionalChannel_2 = 0x01 << 2,
        AdditionalChannel_3 = 0x01 << 1,
        AlarmControl = 0x01 << 0,
    }
}
