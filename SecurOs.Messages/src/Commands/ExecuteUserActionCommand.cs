/*
 * Asks the registrator at RegistratorIP to run the user action selected by Index, without
 * expecting a reply.
 */
namespace SecurOs.Messages.Messages.Commands
{
    using System;

    /// <summary>
    /// Выполнение пользовательского действия
    /// </summary>
    public class ExecuteUserActionCommand : InputCommandBase
    {
        public ExecuteUserActionCommand()
        {
            this.Commands = CommandsType.ExecuteUserAction;
            this.CommandType = MessageCommandType.NoResponse;
        }
        #region Properties
        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get { return CommandsHelper.GetDictionaryParam(this); }
        }
        #endregion
        public string RegistratorIP { get; set; }
        /// <summary>
        /// Nullable, so an unset index stays null instead of defaulting to zero.
        /// </summary>
        public int? Index { get; set; }
    }

}
