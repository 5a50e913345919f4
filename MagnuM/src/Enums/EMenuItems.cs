/*
 * Menu item identifiers, numbered 0 to 4 in declaration order.
 */
namespace MagnuM.Enums
{
    public enum EMenuItems
    {
        Phones,
        Sensors,
        AppSettings,
        ContactUs,
        Logout
    }
}
