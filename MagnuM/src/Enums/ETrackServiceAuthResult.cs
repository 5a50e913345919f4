/*
 * Track service authentication outcome, using the same codes as ECarChangesResult.
 */
namespace MagnuM.Enums
{
    public enum ETrackServiceAuthResult
    {
        Success = 0,
        NetError = 1,
        ServiceAuthFail = 2,
    }
}
