namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда для отключения от регистратора. Завершает работу драйвера.
    /// </summary>
    public class DisconnectCommand : InputCommandBase
    {
        /// <inheritdoc />
        public DisconnectCommand()
        {
            // Marked NeedResponse, so a reply is expected. Only RegistratorIP is declared.
            this.Commands = CommandsType.Disconnect;
            this.CommandType = MessageCommandType.NeedResponse;
        }
        #region Properties

        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }

        #endregion

        #region Public Methods
        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Built by CommandsHelper on each read; no dictionary is kept here.
            get => CommandsHelper.GetDictionaryParam(this);
        }
        #endregion
    }

}
