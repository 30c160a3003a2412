namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда запуска записи  потоков
    /// </summary>
    public class OnOfWriteArhiveCommand : InputCommandBase
    {
        /// <summary>
        /// Marked NeedResponse, so a reply is expected. One command covers both states through
        /// IsOn.
        /// </summary>
        public OnOfWriteArhiveCommand()
        {
            Commands = CommandsType.OnOfWriteArhive;
            CommandType = MessageCommandType.NeedResponse;
        }
        #region Properties
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// False unless set, so a command built without setting it carries false.
        /// </summary>
        public bool IsOn { get; set; }
        /// <summary>
        /// Пароль
        /// </summary>
        public string Password { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Built by CommandsHelper on each read.
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
