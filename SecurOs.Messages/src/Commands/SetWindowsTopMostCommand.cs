namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Предназанчена для установки окна на передний план
    /// </summary>
    public class SetWindowsTopMostCommand : InputCommandBase
    {
        /// <summary>
        /// Marked NoResponse, so no reply is expected.
        /// </summary>
        public SetWindowsTopMostCommand()
        {
            this.Commands = CommandsType.SetWindowsTopMost;
            CommandType = MessageCommandType.NoResponse;
        }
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
        /// Положение окна
        /// </summary>
        public bool onTop { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // onTop is false unless set, so a command built without setting it carries false.
            // CommandsHelper builds the dictionary on each read.
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
