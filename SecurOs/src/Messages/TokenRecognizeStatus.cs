namespace SecurOs.Messages
{
    /// <summary>
    /// Тип состояния метки.
    /// </summary>
    public enum TokenRecognizeStatus
    {
        /// <summary>
        /// Неизвестное состояние.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Статус 1.
        /// </summary>
        Status1 = 1,

        /// <summary>
        /// Статус 2.
        /// </summary>
        Status2 = 2,

        /// <summary>
        /// Статус 3.
        /// </summary>
        Status3 = 3,

        /// <summary>
        /// Статус 4.
        /// </summary>
        Status4 = 4,
    }
}
