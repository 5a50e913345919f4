/*
 * History event descriptions keyed by code: 1 to 5 for sensor triggers, 0x19 to 0x24 for engine
 * block, anti-hijack and remote alarm events, and 0x81 to 0x87 for hood, door, trunk, ignition and
 * related events.
 */
namespace MagnuM.Enums
{
    public enum EHistoryDescriptionType
    {
        Undefined = 0,

        Kick = 1,
        Skew = 2,
        Movement = 3,
        Move = 4,
        Additional = 5,

        EngineBlocked = 0x19,
        EngineUnblocked = 0x20,
        AntiHiJackOn = 0x21,
        AntiHiJackOff = 0x22,
        RemoteAlarmStart = 0x24,


        Hood = 0x81,
        Door = 0x82,
        Trunk = 0x83,
        Ignition = 0x84,
        Drag = 0x85,
        AkumOff = 0x86,
        ParkingOff = 0x87
    }
}
