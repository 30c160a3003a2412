namespace SecurOsGuiHost.Config.Common
{
    /// <summary>
    /// Константы кодов действий с камерами
    /// </summary>
    public static class CamActionCode     
    {
        /// <summary>
        /// Показ архива видеозаписи
        /// </summary>
        public const int ShowArchive = 87;

        /// <summary>
        /// Выбора камеры
        /// </summary>
        public const int SelectCam = 23;

        /// <summary>
        /// Показ PTZ-управления
        /// </summary>
        public const int ShowPtz = 88;

        /// <summary>
        /// Запуск записи
        /// </summary>
        public const int StartRecord = 41;

        /// <summary>
        /// Остановка записи
        /// </summary>
        public const int StopRecord = 45;

        /// <summary>
        /// Запись отрезка архива
        /// </summary>
        public const int RecordFragment = 49;

        /// <summary>
        /// Вызов пресета камеры
        /// </summary>
        public const int CallPtz = 86;
    }
}
