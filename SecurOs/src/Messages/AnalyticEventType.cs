namespace SecurOs.Messages
{
    /// <summary>
    /// Enum values are fixed numbers that the rest of the system relies on, so existing values must
    /// not be renumbered.
    /// </summary>
    public enum AnalyticEventType
    {
        /// <summary>
        /// Пересечение линий.
        /// </summary>
        CrossLine = 0,
        /// <summary>
        /// Движение объекта в неразрешенном направлениии.
        /// </summary>
        WrongDirection = 1,
        /// <summary>
        /// Задержка объекта около детектора.
        /// </summary>
        Dwelling = 2,
        /// <summary>
        /// Скопление объектов.
        /// </summary>
        Crowd = 3,
        /// <summary>
        /// Движение объекта на значительной скорости.
        /// </summary>
        Running = 4,
        /// <summary>
        /// Пересечение линий (событие оставленного объекта).
        /// </summary>
        LeftObject = 5,
        /// <summary>
        /// Пересечение линий (событие взятого объекта).
        /// </summary>
        RemovedObject = 6,
        /// <summary>
        /// Пересечение линий (событие проникновения).
        /// </summary>
        Intrusion = 7,
        /// <summary>
        /// Обнаружение задымления.
        /// </summary>
        Smoke = 8,
        /// <summary>
        /// These two values carry no description; their meaning depends on the analytics source.
        /// </summary>
        Loitering = 9,
        CounterObject = 10
    }
}
