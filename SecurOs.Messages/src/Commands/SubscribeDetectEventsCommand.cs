/*
 * Subscribes to detection events for one camera on a registrator; three flags choose which kinds,
 * analytics, signal changes and motion detection, and the command expects a reply.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Подписка на события детекции
    /// </summary>
    public class SubscribeDetectEventsCommand : InputCommandBase
    {
        public SubscribeDetectEventsCommand()
        {
            Commands = CommandsType.SubscribeDetectEvents;
            // NeedResponse, unlike most window commands in this namespace.
            CommandType = MessageCommandType.NeedResponse;
        }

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
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Each flag is a plain bool, so any flag left unset defaults to false.
        /// </summary>
        public bool Analytics { get; set; }
        public bool SignalChanged { get; set; }
        public bool MotionDetect { get; set; }
        /// <summary>
        /// Пароль
        /// </summary>
        public string Password { get; set; }

        #endregion
    }
}
