namespace SecurOs.Messages.Messages.Commands
{
    using System;

    /// <summary>
    /// Команда для перезапуска архивных фидов
    /// </summary>
    public class RestartArchiveVideoCommand : InputCommandBase
    {
        #region Constructors

        /// <summary>
        /// Marked NeedResponse, so a reply is expected.
        /// </summary>
        public RestartArchiveVideoCommand()
        {
            Commands = CommandsType.RestartArchiveVideo;
            CommandType = MessageCommandType.NeedResponse;
        }
        #endregion
        #region Properties
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }

        /// <summary>
        /// Индекс окна
        /// </summary>
        public int? WindowIndex { get; set; }
        /// <summary>
        /// RegistratorIP, CameraIndex, WindowIndex, StreamID and StartTime share their names with
        /// the keys PlayArchiveCommand reads.
        /// </summary>
        public int? CameraIndex { get; set; }
        /// <summary>
        /// Урл архива
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Идинтификатор потока
        /// </summary>
        public string StreamID { get; set; }
        /// <summary>
        /// Тип потока 
        /// </summary>
        public StreamType StreamVideoType { get; set; }
        /// <summary>
        /// Стартовое время
        /// </summary>
        public DateTime? StartTime { get; set; }
        #endregion

        #region Public Methods
        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // StreamVideoType holds its enum's zero value when unset. CommandsHelper builds the
            // dictionary on each read.
            get => CommandsHelper.GetDictionaryParam(this);
        }
        #endregion
    }
}
