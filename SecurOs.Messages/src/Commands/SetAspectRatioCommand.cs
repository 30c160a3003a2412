namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Установка разрешения окна
    /// </summary>
    public class SetAspectRatioCommand : InputCommandBase
    {
        /// <summary>
        /// Marked NoResponse, so no reply is expected. Commands fixes the CommandName on the wire.
        /// </summary>
        public SetAspectRatioCommand()
        {
            this.Commands = CommandsType.SetAspectRatio;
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
        /// Сохранять пропорции окна
        /// </summary>
        public bool AspectRatio { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // AspectRatio is false unless set. CommandsHelper builds the dictionary on each read.
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
