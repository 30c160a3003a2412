namespace SecurOsGuiHost
{
    /// <summary>
    /// Уровень сообщения для логгера
    /// </summary>
    internal enum LoggerMsgLevel : int
    {
        /// <summary>
        /// Вывод в отладку
        /// </summary>
        Debug = 0x02,

        /// <summary>
        /// Релизное сообщение
        /// </summary>
        Release = 0x01
    }
}
