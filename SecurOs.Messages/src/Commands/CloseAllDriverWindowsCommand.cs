/*
 * Asks the driver to close all of its windows at once; RememberWindows is the only setting it
 * adds, and no reply is expected.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Закрывает окна драйвера моментально
    /// </summary>
    public class CloseAllDriverWindowsCommand : InputCommandBase
    {
        public CloseAllDriverWindowsCommand()
        {
            this.Commands = CommandsType.CloseAllDriverWindows;
            CommandType = MessageCommandType.NoResponse;
        }

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string,object> CommandParams
        {
            // Computed from this instance on each read rather than cached.
            get => CommandsHelper.GetDictionaryParam(this);
        }

        public bool RememberWindows { get; set; }
    }

}
