/*
 * Outcome of a car change request: success, network error, or service authentication failure.
 */
namespace MagnuM.Enums
{
    public enum ECarChangesResult
    {
        Success = 0,
        NetError = 1,
        ServiceAuthFail = 2,
    }
}
