/*
 * Asks the driver to hide a video window for a camera on a registrator, carrying credentials and a
 * TypeofWindow number; it requests no reply.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Класс предназначен для управления скрытием окон в драйвере
    /// </summary>
    public class HideVideoWindowCommand : InputCommandBase
    {
        #region Constructors

        public HideVideoWindowCommand()
        {
            Commands = CommandsType.HideVideoWindow;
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
        /// <summary>
        /// Plain int, so an unset value is 0 rather than null, unlike CameraIndex.
        /// </summary>
        public int TypeofWindow { get; set; }
        #endregion

        #region Public Methods
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Taken from this instance on each read, never stored.
            get => CommandsHelper.GetDictionaryParam(this);
        }
        #endregion
    }

}
