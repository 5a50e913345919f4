namespace MagnuM.Enums
{
    /// <summary>
    /// Тип элемента для страницы добавления/изменения телефона.
    /// </summary>
    public enum EViewMode
    {
        /// <summary>
        /// Добавление элемента.
        /// </summary>
        Add,
        /// <summary>
        /// Изменение элемента.
        /// </summary>
        Edit
    }
}
