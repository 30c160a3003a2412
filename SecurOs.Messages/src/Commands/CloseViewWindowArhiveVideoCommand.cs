/*
 * Requests that the driver close windows playing archived video for one camera on one registrator;
 * camera index, registrator address and credentials are plain settable properties, and the command
 * is sent as NoResponse.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Закрывает окна с архивными видео потоками
    /// </summary>
    public class CloseViewWindowArhiveVideoCommand : InputCommandBase
    {
        #region Constructors

        public CloseViewWindowArhiveVideoCommand()
        {
            Commands = CommandsType.CloseViewWindowArhiveVideo;
            CommandType = MessageCommandType.NoResponse;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }
        public string RegistratorIP { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }

        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Passes this instance to CommandsHelper.GetDictionaryParam each time it is read;
            // nothing is cached.
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
