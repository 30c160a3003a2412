/*
 * Asks the registrator at RegistratorIP to set its date and time and expects a reply; no date
 * value is carried as a property.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда установки даты и времени
    /// </summary>
    public class SetDateTimeCommand : InputCommandBase
    {
        public SetDateTimeCommand()
        {
            Commands = CommandsType.SetDateTime;
            CommandType = MessageCommandType.NeedResponse;
        }

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Recomputed from this instance on each access.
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
