namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда для получения информацию о регистраторе
    /// </summary>
    public class GetRegistratorInfoCommand : InputCommandBase
    {
        #region Constructors

        /// <summary>
        /// Marked NeedResponse, so a reply is expected.
        /// </summary>
        public GetRegistratorInfoCommand()
        {
            Commands = CommandsType.GetRegistratorInfo;
            CommandType = MessageCommandType.NeedResponse;
        }
        #endregion
        #region Properties

        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Пароль
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Порт
        /// </summary>
        public int? Port { get; set; }
        /// <summary>
        /// случаное число
        /// </summary>
        public long? MsgId { get; set; }

        #endregion

        #region Public Methods
        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Port and MsgId are nullable and stay null until set. MsgId is a long, wider than the
            // uint message ID. Built by CommandsHelper on each read.
            get => CommandsHelper.GetDictionaryParam(this);
        }
        #endregion
    }
}
