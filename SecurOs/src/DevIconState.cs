namespace SecurOs
{
    public static class DevIconState
    {
        /// <summary>
        /// The numbers are the console's icon state codes and match the DeviceState enum.
        /// </summary>
        public const int Normal = 1;            // Ждущее устройство 
        public const int Not = 2;               // Неопределеное устройство
        public const int NotActive = 3;         // Не активное устройство
        public const int Alarm = 4;             // Устройство в состоянии тревоги
        public const int Trouble = 5;           // Устройство в аварийном состоянии
        public const int Active = 34;           // Устройство возбужденное сообщением

    }
}
