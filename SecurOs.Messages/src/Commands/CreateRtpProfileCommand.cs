/*
 * Asks the driver to create an RTP profile for a registrator, giving its address and login
 * credentials; the command is flagged NoResponse, so it carries no expectation of a reply.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда создания RTP профиля
    /// </summary>
    public class CreateRtpProfileCommand : InputCommandBase
    {
        public CreateRtpProfileCommand()
        {
            Commands = CommandsType.CreateRtpProfile;
            CommandType = MessageCommandType.NoResponse;
        }

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Passes this instance on every access; MessageHelper.GetMessageCore reads it once
            // when it builds the outgoing message.
            get => CommandsHelper.GetDictionaryParam(this);
        }

        #region Properties
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Пароль
        /// </summary>
        public string Password { get; set; }
        #endregion
    }

}
