/*
 * Server connection progress from disconnected through accepted to connected, numbered from zero.
 */
namespace MagnuM.Enums
{
    public enum EServerConnectionState
    {
        Disconnected,
        ConnectionProcessStarted,
        ConnectionAccepted,
        Connected
    }
}
