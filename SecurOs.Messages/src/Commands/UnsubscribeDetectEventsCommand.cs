namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Отписка от событий детекции
    /// </summary>
    public class UnsubscribeDetectEventsCommand : InputCommandBase
    {
        /// <summary>
        /// Marked NeedResponse, like SubscribeDetectEventsCommand.
        /// </summary>
        public UnsubscribeDetectEventsCommand()
        {
            Commands = CommandsType.UnsubscribeDetectEvents;
            CommandType = MessageCommandType.NeedResponse;
        }

        /// <summary>
        /// Built by CommandsHelper on each read.
        /// </summary>
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }

        #region Properties
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }
        /// <summary>
        /// Имя камеры
        /// </summary>
        public string CameraName { get; set; }
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// These are the same three flags as SubscribeDetectEventsCommand, each false unless set.
        /// This command also carries CameraName, which the subscribe command lacks.
        /// </summary>
        public bool Analytics { get; set; }
        public bool MotionDetect { get; set; }
        public bool SignalChanged { get; set; }

        /// <summary>
        /// Пароль
        /// </summary>
        public string Password { get; set; }
        #endregion
    }
}
