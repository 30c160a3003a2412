namespace SecurOs.Messages.Messages.Commands
{
    using System.Collections.Generic;

    /// <summary>
    /// Команда для установки Интервалов заливки архива для переданной камеры
    /// </summary>
    public class SetArchiveIntervalsCommand : InputCommandBase
    {
        #region Constructors

        public SetArchiveIntervalsCommand()
        {
            Commands = CommandsType.SetArchiveIntervals;
            CommandType = MessageCommandType.NeedResponse;
        }
        #endregion
        #region Properties
        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get; set; }

        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }

        /// <summary>
        /// Индекс окна
        /// </summary>
        public int? WindowIndex { get; set; }

        /// <summary>
        /// Список интервалов, сериализованный в XML
        /// </summary>
        public string ArchiveIntervalsList
        {
            get
            {
                // Serializes _intervals on every read. _intervals stays null until the setter
                // runs, and SerializeObject cannot take null, so set this first.
                return XmlHelper.SerializeObject(_intervals);
            }
            set
            {
                // Replaces the whole list. The value must be the XML that XmlSerializer writes for
                // List<ArchiveInterval>, rooted at ArrayOfArchiveInterval.
                _intervals = XmlHelper.DeserializeObject<List<ArchiveInterval>>(value);
            }

        }
        /// <summary>
        /// Reachable only through ArchiveIntervalsList.
        /// </summary>
        private List<ArchiveInterval> _intervals;

        #endregion

        #region Public Methods
        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }
        #endregion
    }
}
