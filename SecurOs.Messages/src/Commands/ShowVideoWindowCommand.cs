/*
 * Asks the driver to open a video window for a camera, carrying the registrator address,
 * credentials, a window type number, whether to keep the aspect ratio and a ScreenNumberMaximized
 * number; no reply is requested.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда для создания новых окон в Securos
    /// </summary>
    public class ShowVideoWindowCommand : InputCommandBase
    {
        public ShowVideoWindowCommand()
        {
            Commands = CommandsType.ShowVideoWindow;
            CommandType = MessageCommandType.NoResponse;
        }
        #region Properties
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }
        public string RegistratorIP { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Plain ints and bools here default to 0 or false when unset, while CameraIndex stays
        /// null.
        /// </summary>
        public int TypeofWindow { get; set; }
        public bool AspectRatio { get; set; }
        public int ScreenNumberMaximized { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
