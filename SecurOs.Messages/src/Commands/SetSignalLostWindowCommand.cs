namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда, устанавливающая в окне сообщение о потере сигнала.
    /// </summary>
    public class SetSignalLostWindowCommand : InputCommandBase
    {
        #region Constructors

        /// <summary>
        /// Marked NoResponse, so no reply is expected.
        /// </summary>
        public SetSignalLostWindowCommand()
        {
            Commands = CommandsType.SetSignalLostMsg;
            CommandType = MessageCommandType.NoResponse;
        }
        #endregion

        #region Properties
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int CameraIndex { get; set; }
        /// <summary>
        /// Сигнал потерян?
        /// </summary>
        public bool IsSignalLost { get; set; }
        #endregion

        #region Public Methods
        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // CameraIndex here is a plain int, unlike the nullable one on most commands, so left
            // unset it reads as 0. IsSignalLost reads as false.
            get { return CommandsHelper.GetDictionaryParam(this); }
        }
        #endregion
    }

}
