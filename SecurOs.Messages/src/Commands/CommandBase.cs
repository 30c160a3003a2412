namespace SecurOs.Messages.Messages.Commands
{
    using MessageCore;

    /// <summary>
    /// Базовый класс для класса команды, отправляемой в драйвер или получаемой из драйвера
    /// </summary>
    public abstract class CommandBase
    {
        #region Properties

        /// <summary>
        /// тип команды
        /// </summary>
        public MessageCommandType CommandType { get; set; }
        /// <summary>
        /// вид команды
        /// </summary>
        public CommandsType Commands { get; set; }

        #endregion

        /// <summary>
        /// Обработка команды
        /// </summary>
        public abstract void DoWork();
    }

}
