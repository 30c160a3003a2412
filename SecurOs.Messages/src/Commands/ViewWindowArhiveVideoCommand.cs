namespace SecurOs.Messages.Messages.Commands
{
    using System;

    /// <summary>
    /// Команда предназначена в управлении окон, которые воспроизводят видео архивы
    /// </summary>
    public class ViewWindowArhiveVideoCommand : InputCommandBase
    {
        /// <summary>
        /// Commands fixes the CommandName on the wire. NoResponse marks that no reply is expected.
        /// </summary>
        public ViewWindowArhiveVideoCommand()
        {
            Commands = CommandsType.ViewWindowArhiveVideo;
            CommandType = MessageCommandType.NoResponse;
        }
        #region Properties
        /// <summary>
        /// Высата окна
        /// </summary>
        public double? Height { get; set; }
        /// <summary>
        /// Ширина окна
        /// </summary>
        public double? Width { get; set; }
        /// <summary>
        /// Верхняя граница окна
        /// </summary>
        public double? Top { get; set; }
        /// <summary>
        /// Левая граница окна
        /// </summary>
        public double? Left { get; set; }
        /// <summary>
        /// Надо ли учитывать предыдущие координаты
        /// </summary>
        public bool ApplyPosition { get; set; }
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
        /// стартовавая дата
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// Конечная дата
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }
        /// <summary>
        /// лоигн
        /// </summary>
        public string Login { get; set; }
        /// <summary>
        /// пароль
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Индекс экрана на котором необходимо разместить окно
        /// </summary>
        public int? ScreenIndex { get; set; }
        /// <summary>
        /// Расположить поверх всех окон
        /// </summary>
        public bool onTop { get; set; }
        /// <summary>
        /// сохрантяь пропорции окна
        /// </summary>
        public bool AspectRatio { get; set; }
        /// <summary>
        /// Разворачивать на весь экран
        /// </summary>
        public int ScreenNumberMaximized { get; set; }
        /// <summary>
        /// Geometry, TimeLimit, CameraIndex, ScreenIndex and both dates are nullable, so each can
        /// stay unset. onTop, AspectRatio, ApplyPosition and ScreenNumberMaximized are not
        /// nullable, and they default to false or 0.
        /// </summary>
        public string ArchiveUrl { get; set; }
        public string StreamID { get; set; }
        /// <summary>
        /// Codec and StreamVideoType are enums, so left unset they hold the enum's zero value,
        /// which need not be a named member.
        /// </summary>
        public CodecType Codec { get; set; }
        public StreamType StreamVideoType { get; set; }

        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Built by CommandsHelper on each read; this class stores no dictionary of its own.
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
