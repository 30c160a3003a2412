namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда, установки размера сетки
    /// </summary>
    public class ApplyPolyscreenSettingsCommand : InputCommandBase
    {
        /// <summary>
        /// Commands fixes the CommandName sent on the wire. NoResponse marks that no reply is
        /// expected.
        /// </summary>
        public ApplyPolyscreenSettingsCommand()
        {
            Commands = CommandsType.ApplyPolyscreenSettings;
            CommandType = MessageCommandType.NoResponse;
        }

        #region Properties

        /// <summary>
        /// Built by CommandsHelper on every access; this class stores no dictionary of its own.
        /// </summary>
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }

        /// <summary>
        /// Количество строк
        /// </summary>
        public int Rows { get; set; }

        /// <summary>
        /// Количество колонок
        /// </summary>
        public int Columns { get; set; }

        /// <summary>
        /// Номер  монитора
        /// </summary>
        public byte MonitorNumber { get; set; }

        /// <summary>
        /// Возможность располагать по вертикали
        /// </summary>
        public int Vertical { get; set; }

        /// <summary>
        /// Возможность располагать по горизонтали.
        /// </summary>
        public int Horizontal { get; set; }
        /// <summary>
        /// Коэффициент изменения масштаба окон при пересечении краев монитора
        /// </summary>
        public double WindPercent { get; set; }

        /// <summary>
        /// Автоматическая стыковка прилежащих окон.
        /// </summary>
        public bool AutoArrangeEnabled { get; set; }

        /// <summary>
        /// Период прихренивания окна при округлении координат окна при перемещении
        /// </summary>
        public int TimeLimit { get; set; }

        /// <summary>
        /// На переднем плоне
        /// </summary>
        public bool OnTop { get; set; }

        /// <summary>
        /// Сохранять размер окна 
        /// </summary>
        public bool AspectRatio { get; set; }

        /// <summary>
        /// Развернуть на весь экран 
        /// </summary>
        public int ScreenNumberMaximized { get; set; }

        /// <summary>
        /// Left unset, the int settings read as 0, the bools as false, WindPercent as 0 and
        /// SettingsFile as null. MonitorNumber is a byte, so it only holds 0 to 255.
        /// </summary>
        public string SettingsFile { get; set; }
        #endregion
    }

}
