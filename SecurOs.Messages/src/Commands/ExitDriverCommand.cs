/*
 * Tells the driver to shut down; it has no properties of its own, so only the command kind and the
 * NeedResponse flag distinguish it.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Завершает работу драйвера согласно документации
    /// </summary>
    public class ExitDriverCommand : InputCommandBase
    {
        public ExitDriverCommand()
        {
            this.Commands = CommandsType.ExitDriver;
            CommandType = MessageCommandType.NeedResponse;
        }
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
