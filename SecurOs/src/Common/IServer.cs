namespace SecurOs.Common
{
    /// <summary>
    /// Устройство, которое имеет статус (состояние)
    /// </summary>
    public interface IServer
    {
        /// <summary>
        /// Текущее состояние сервера
        /// </summary>
        SecurOsModels.RegistratorState State { get; set; }
    }
}
