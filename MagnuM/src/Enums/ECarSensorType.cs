namespace MagnuM.Enums
{
    /// <summary>
    /// <para> Тип датчика угрозы.</para>
    /// <para> Диапазон значения - [ 0; 253 ].</para>
    /// </summary>
    public enum ECarSensorType : int
    {
        /// <summary>
        /// Датчик удара
        /// </summary>
        Hit,
        /// <summary>
        /// Датчик наклона
        /// </summary>
        Incline,
        /// <summary>
        /// Датчик перемещения
        /// </summary>
        Movement,
        /// <summary>
        /// Датчик движения
        /// </summary>
        Motion,
        /// <summary>
        /// Датчик объема
        /// </summary>
        Dimension,
        /// <summary>
        /// Дополнительный датчик
        /// </summary>
        Additional
    }
}
