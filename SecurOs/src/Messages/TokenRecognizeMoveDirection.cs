namespace SecurOs.Messages
{
    /// <summary>
    /// Тип распознавания направления следования меток.
    /// </summary>
    public enum TokenRecognizeMoveDirection
    {
        /// <summary>
        /// Неопределенное направление.
        /// </summary>
        UnknownDirect = 1,

        /// <summary>
        /// Вход.
        /// </summary>
        Entrance = 2,

        /// <summary>
        /// Выход.
        /// </summary>
        Departure = 3,

        /// <summary>
        /// Запрещенное направление.
        /// </summary>
        ForbiddenDirection = 4
    }
}
