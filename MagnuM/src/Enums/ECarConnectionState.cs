/*
 * Car connection stages with fixed values 0 to 2, in order.
 */
namespace MagnuM.Enums
{
    public enum ECarConnectionState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
    }
}
