namespace MagnuM.Enums
{
    /// <summary>
    /// Тип точки на карте
    /// </summary>
    public enum EMapPointType
    {
        /// <summary>
        /// Пользовательское место
        /// </summary>
        Track,
        /// <summary>
        /// Точка старта
        /// </summary>
        Start,
        /// <summary>
        /// Точка окончания
        /// </summary>
        Finish,
        /// <summary>
        /// Точка стоянки
        /// </summary>
        Parking,
        /// <summary>
        /// Точка остановки
        /// </summary>
        Stopping
    }
}
