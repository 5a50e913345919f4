/*
 * History filters (all, alarming, service and information), numbered from zero.
 */
namespace MagnuM.Enums
{
    public enum EHistoryType
    {
        All = 0,
        Alarming,
        Service,
        Information,
    }
}
