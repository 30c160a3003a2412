/*
 * Requests the server date and time from the registrator at RegistratorIP; it is marked
 * NeedResponse, and that address is its only own parameter.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда получения даты и времени сервера
    /// </summary>
    public class GetServerDateTimeCommand : InputCommandBase
    {
        public GetServerDateTimeCommand()
        {
            Commands = CommandsType.GetServerDateTime;
            CommandType = MessageCommandType.NeedResponse;
        }

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Read afresh from this instance on every access.
            get => CommandsHelper.GetDictionaryParam(this);
        }

        #region Properties
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }
        #endregion
    }

}
