/*
 * Sets whether the driver's windows are visible through the single Visible flag, and expects no
 * reply.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда, отвечающая за видимость окна драйвера
    /// </summary>
    public class ShowWindowsDriverCommand : InputCommandBase
    {
        public ShowWindowsDriverCommand()
        {
            // The kind is ShowDriverWindows although the class name differs; that enum name is
            // what MessageHelper.GetMessageCore sends as CommandName.
            Commands = CommandsType.ShowDriverWindows;
            CommandType = MessageCommandType.NoResponse;
        }

        #region Properties
        /// <summary>
        /// Видимость окна драйвера 
        /// </summary>
        public bool Visible { get; set; }
        #endregion

        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
