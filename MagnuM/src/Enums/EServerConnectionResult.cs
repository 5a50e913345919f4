namespace MagnuM.Enums
{
    /// <summary>
    /// Positional values. Only ConnectionSuccessfull (0) means success; every later member is a
    /// failure reason.
    /// </summary>
    public enum EServerConnectionResult
    {
        /// <summary>
        /// Подключение успешно
        /// </summary>
        ConnectionSuccessfull,
        /// <summary>
        /// Вы ввели неверный номер телефона. Нажмите кнопку «Назад» и исправьте номер телефона
        /// </summary>
        CarNotFound,
        /// <summary>
        /// Истекло время ожидания связи с сервером. Связь осуществляется с использованием сети GPRS.
        /// </summary>
        ConnectionTimeout,
        /// <summary>
        /// Сервер недоступен. Нажмите кнопку «Back» (Назад), техническая поддержка будет извещена автоматически
        /// </summary>
        ServerIsUnaccessible,
        /// <summary>
        /// Вы ввели неверный код. Нажмите кнопку «Назад» и исправьте код
        /// </summary>
        WrongCode,
        /// <summary>
        /// Код уже используется другим устройством. Нажмите кнопку «Назад» и введите другой код
        /// </summary>
        CryptoError,
        /// <summary>
        /// Неизвестный секретный ключ
        /// </summary>
        InvalidSecretKey,
        /// <summary>
        /// Неизвестная система
        /// </summary>
        UnknownSystem
    }
}
