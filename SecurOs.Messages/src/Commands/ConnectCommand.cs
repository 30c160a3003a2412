/*
 * Carries a login request to a registrator: address, credentials, and optional port, RTSP port and
 * URL path, all nullable or reference types so they can be left unset. It is marked as needing a
 * reply.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда давторизации в Securos
    /// </summary>
    public class ConnectCommand : InputCommandBase
    {
        public ConnectCommand()
        {
            // The ToString of this value is what MessageHelper.GetMessageCore writes as
            // CommandName.
            Commands = CommandsType.Connect;
            CommandType = MessageCommandType.NeedResponse;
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
        /// <summary>
        /// Порт
        /// </summary>
        public int? Port { get; set; }

        public int? RtspPort { get; set; }
        public string UrlPath { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
