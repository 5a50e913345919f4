namespace MagnuM.Enums
{
    /// <summary>
    /// A single state, not flags, so at most one panel is recorded as open.
    /// </summary>
    public enum EMainViewState
    {
        /// <summary>
        /// Все панели главного окна закрыты
        /// </summary>
        AllMenuClosed,
        /// <summary>
        /// Открыто нижнее меню
        /// </summary>
        StateBarOpen,
        /// <summary>
        /// Открыто левое меню
        /// </summary>
        LeftMenuOpen,
        /// <summary>
        /// Открыто правое меню
        /// </summary>
        RightMenuOpen
    }
}
