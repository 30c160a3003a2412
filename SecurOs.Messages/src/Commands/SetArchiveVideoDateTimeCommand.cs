namespace SecurOs.Messages.Messages.Commands
{
    using System;

    /// <summary>
    /// Предназанчена для перезапуска архивных фидов с определенного времени
    /// </summary>
    public class SetArchiveVideoDateTimeCommand : InputCommandBase
    {
        /// <summary>
        /// Marked NoResponse, unlike RestartArchiveVideoCommand, which expects a reply.
        /// </summary>
        public SetArchiveVideoDateTimeCommand()
        {
            Commands = CommandsType.SetArchiveVideoDateTime;
            CommandType = MessageCommandType.NoResponse;
        }
        #region Properties
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }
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
        /// Стартовая дата
        /// </summary>
        public DateTime? StartDate { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // StartDate stays null until set. CommandsHelper builds the dictionary on each read.
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
