/*
 * Marks a system as the new version or the old one.
 */
namespace MagnuM.Enums
{
    public enum ESystemVersion
    {
        New,
        Old
    }
}
