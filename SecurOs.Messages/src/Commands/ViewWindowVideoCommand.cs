namespace SecurOs.Messages.Messages.Commands
{
    using System;

    /// <summary>
    /// Предназначен для управления окнами, которые отображают видео потоки
    /// </summary>
    public class ViewWindowVideoCommand : InputCommandBase
    {
        /// <summary>
        /// Commands fixes the CommandName on the wire. NoResponse marks that no reply is expected.
        /// </summary>
        public ViewWindowVideoCommand()
        {
            Commands = CommandsType.ViewWindowVideo;
            CommandType = MessageCommandType.NoResponse;
        }
        #region Properties
        /// <summary>
        /// раз в сколько миллисекунт необходимо округлять коордитанты окна
        /// </summary>
        public int? TimeLimit { get; set; }
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }
        /// <summary>
        /// Имя камеры
        /// </summary>
        public string CameraName { get; set; }
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }
        /// <summary>
        /// Login and Password stay null unless set, like the other reference-type properties here.
        /// </summary>
        public string Login { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Признак необходимости использовать основной поток
        /// </summary>
        public bool UseMainStream { get; set; }
        /// <summary>
        /// Идинтификатор потока
        /// </summary>
        public string StreamID { get; set; }
        /// <summary>
        /// Урл луйфового потока
        /// </summary>
        public string LiveUrl { get; set; }
        /// <summary>
        /// Кодек
        /// </summary>
        public CodecType Codec { get; set; }
        /// <summary>
        /// Тип потока 
        /// </summary>
        public StreamType StreamVideoType { get; set; }
        /// <summary>
        /// Таймштамп
        /// </summary>
        public DateTime? TimeStamp { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Codec and StreamVideoType default to their enum's zero value, and UseMainStream
            // defaults to false. CommandsHelper builds the dictionary on each read.
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
