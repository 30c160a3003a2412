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
        /// Допуск разрешен.
        /// </summary>
        AccessAllowed = 1,

        /// <summary>
        /// Допуск с досмотром.
        /// </summary>
        AccessWithInspection = 2,

        /// <summary>
        /// VIP персона.
        /// </summary>
        Vip = 3,

        /// <summary>
        /// Черный список.
        /// </summary>
        Blacklist = 4,
    }
}
