namespace SecurOs
{
    /// <summary>
    /// Код команды, передаваемой на драйвер
    /// </summary>
    public static class DriverActionCode
    {
        #region Коды действий драйвера (1-31)
        /// <summary>
        /// Driver actions use codes 1 to 31.
        /// </summary>
        public const int ShowConfig = 1;        // Вывести на Мониторы Окна Конфигурирования Устройств                    
        public const int ShowAll = 2;           // Высветить (восстановить) все окна на Мониторах
        public const int SelectAll = 3;         // Выделить все окна на Мониторах                                           
        public const int CloseAll = 4;          // Закрыть все окна и освободить ресурсы                                    
        #endregion
        #region Коды драйверных команд сигнальных устройств
        /// <summary>
        /// Shares code 87 with CamActionCode.ShowArchive.
        /// </summary>
        public const int PlayArchive = 87;      // Воспроизвести архив 
        #endregion
    }
}
