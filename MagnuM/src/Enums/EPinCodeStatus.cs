namespace MagnuM.Enums
{
    /// <summary>
    /// Статус ввода PIN-кода пользователем
    /// </summary>
    public enum EPinCodeStatus
    {
        /// <summary>
        /// PIN-код введён корректно
        /// </summary>
        Default,
        /// <summary>
        /// PIN-код правильный
        /// </summary>
        Correct,
        /// <summary>
        /// PIN-код ошибочный
        /// </summary>
        Incorrect
    }
}
