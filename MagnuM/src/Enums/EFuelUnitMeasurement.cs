namespace MagnuM.Enums
{
    /// <summary>
    /// Liters is 0, so an unset value reads as liters.
    /// </summary>
    public enum EFuelUnitMeasurement
    {
        /// <summary>
        /// Литры
        /// </summary>
        Liters = 0,
        /// <summary>
        /// Проценты
        /// </summary>
        Percentages = 1
    }
}
