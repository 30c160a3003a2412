/*
 * Describes a request to check the state of the driver channel for one registrator, identified by
 * RegistratorIP, and marks it as expecting a reply.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда проверки сотсояния канала драйвера
    /// </summary>
    public class CheckConnectionStateCommand : InputCommandBase
    {
        public CheckConnectionStateCommand()
        {
            this.Commands = CommandsType.CheckConnectionState;
            // Marked NeedResponse, unlike the window-control commands here, which use NoResponse.
            this.CommandType = MessageCommandType.NeedResponse;
        }
        #region Properties
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get { return CommandsHelper.GetDictionaryParam(this); }
        }
    }

}
