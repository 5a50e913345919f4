namespace MagnuM.Enums
{
    /// <summary>
    /// Enumeration of the buttons main position on the <see cref="MagnuM.NavigationBar.MainButton"/>.
    /// </summary>
    public enum EMainButtonSide
    {
        /// <summary>
        /// The button's main item resides in the left container of the navigation bar
        /// </summary>
        LeftButton = 0,

        /// <summary>
        /// The button's main item resides in the right container of the navigation bar
        /// </summary>
        RightButton = 1,
    }
}
