namespace MagnuM.Enums
{
    /// <summary>
    /// Состояние двигателя.
    /// </summary>
    public enum EEngineState
    {
        /// <summary>
        /// Остановлен.
        /// </summary>
        Stopped = 0,
        /// <summary>
        /// Запуск в процессе.
        /// </summary>
        Starting,
        /// <summary>
        /// Запущен.
        /// </summary>
        Started,
    }
}
