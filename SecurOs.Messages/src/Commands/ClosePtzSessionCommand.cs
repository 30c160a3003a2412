namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда, закрывающая сессию PTZ панели у камеры
    /// </summary>
    public class ClosePtzSessionCommand : InputCommandBase
    {
        #region Constructors

        /// <summary>
        /// Commands becomes the CommandName on the wire. NoResponse marks that no reply is
        /// expected.
        /// </summary>
        public ClosePtzSessionCommand()
        {
            Commands = CommandsType.ClosePtzSession;
            CommandType = MessageCommandType.NoResponse;
        }

        #endregion
        #region Properties
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }

        /// <summary>
        /// Скорость перемещения камер
        /// </summary>
        public int Speed { get; set; }

        /// <summary>
        /// Unlike CameraIndex, Speed is not nullable, so left unset it reads as 0.
        /// </summary>
        public string RegistratorIP { get; set; }
        #endregion

        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
