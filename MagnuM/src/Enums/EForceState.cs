namespace MagnuM.Enums
{
    /// <summary>
    /// Not flags: UnforcedWithCancel (2) is a third state of its own. A test for "not forced" must
    /// therefore accept both Unforced and UnforcedWithCancel.
    /// </summary>
    public enum EForceState
    {
        /// <summary>
        /// Охранная сигнализация не находится в состоянии принудительного включения
        /// </summary>
        Unforced = 0,
        /// <summary>
        /// Охранная сигнализация находится в состоянии принудительного включения
        /// </summary>
        Forced = 1,
        /// <summary>
        /// Отменено принудительное включение
        /// </summary>
        UnforcedWithCancel = 2
    }
}
