namespace SecurOsGuiHost.Config.Common
{
    /// <summary>
    /// Limits and the driver display name shared by the configuration GUI. Recognition servers
    /// share the DVR limit.
    /// </summary>
    internal class DriverConst
    {
        #region [CONSTANTS]

        /// <summary>
        /// Максимально допустимое количество объектов камер
        /// </summary>
        internal static int MaxCamerasCount
        {
            get { return 5000; }
        }

        /// <summary>
        /// Максимально допустимое количество объектов регистраторов
        /// </summary>
        internal static int MaxDvrsCount
        {
            // MaxRecognizeServersCount returns this value, so changing it changes both limits.
            get { return 512; }
        }

        /// <summary>
        /// Название драйвера
        /// </summary>
        internal static string DriverName
        {
            get
            {
                // The separator is an en dash, not a hyphen, so code that compares this name must
                // use the same character.
                return "Бастион-2 – SecurOS";
            }
        }

        /// <summary>
        /// Максимально допустимое количество объектов серверов распознания
        /// </summary>
        public static int MaxRecognizeServersCount => MaxDvrsCount;

        #endregion
    }
}
