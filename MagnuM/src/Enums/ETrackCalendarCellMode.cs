/*
 * Track calendar cell modes (default, selection and current), numbered 0 to 2.
 */
namespace MagnuM.Enums
{
    public enum ETrackCalendarCellMode
    {
        Default = 0,
        Selection,
        Current
    }
}
