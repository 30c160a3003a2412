namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда для перезапуска фидов
    /// </summary>
    public class RestartVideoCommand : InputCommandBase
    {
        #region Constructors

        /// <summary>
        /// Marked NeedResponse, so a reply is expected.
        /// </summary>
        public RestartVideoCommand()
        {
            Commands = CommandsType.RestartVideo;
            CommandType = MessageCommandType.NeedResponse;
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
        public int? CameraIndex { get; set; }

        /// <summary>
        /// Урл лайфового потока
        /// </summary>
        public string LiveUrl { get; set; }

        /// <summary>
        /// Идинтификатор потока
        /// </summary>
        public string StreamID { get; set; }

        /// <summary>
        /// Тип потока 
        /// </summary>
        public StreamType StreamVideoType { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// StreamVideoType holds its enum's zero value when unset, and LiveUrl and StreamID stay
        /// null. CommandsHelper builds the dictionary on each read.
        /// </summary>
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }
        #endregion
    }
}
