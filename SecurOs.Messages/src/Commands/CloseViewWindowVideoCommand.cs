/*
 * Requests that the driver close a live video window for a camera, carrying the registrator
 * address and credentials, with CommandsType.CloseViewVideoWindow set in the constructor and no
 * reply expected.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Предназначен закрывать окна в драйвере
    /// </summary>
    public class CloseViewWindowVideoCommand : InputCommandBase
    {
        #region Constructors

        public CloseViewWindowVideoCommand()
        {
            // The name of this enum value becomes the CommandName text when
            // MessageHelper.GetMessageCore wraps the command.
            Commands = CommandsType.CloseViewVideoWindow;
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
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
