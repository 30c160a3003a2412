using System.Collections.Generic;

namespace SecurOsModels
{
    /// <summary>
    /// Вид пакета между драйвером и процессом окна конфигурации
    /// </summary>
    public enum PackageType
    {
        Message,
        Result
    }

    /// <summary>
    /// Вид сообщения между драйвером и процессом окна конфигурации
    /// </summary>
    public enum GuiMessageType
    {
        ShowAll,
        CloseAll,
        ShowPtz,
        GetConfig,
        GetServer,
        SaveConfig,
        ConfigClosed,
        PtzMoveCmd,
        PtzCallPresetCmd,
        CheckCredentials,
        Error,
        CallDone
    }

    /// <summary>
    /// Пакет, который идёт по каналу как JSON; Ack отвечает на пакет с тем же номером
    /// </summary>
    public class DataPackage
    {
        public PackageType Type { get; set; }
        public Message Msg { get; set; }
        public int HostMsgId { get; set; }
        public long Ack { get; set; }
    }

    /// <summary>
    /// Сообщение пакета: его вид, данные (JSON) и результат
    /// </summary>
    public class Message
    {
        public GuiMessageType Type { get; set; }
        public string Data { get; set; }
        public bool Result { get; set; }
    }

    public class GuiCamInfo
    {
        public string Name { get; set; }
        public int Input { get; set; }
        public int Sdn { get; set; }
        public bool IsPtz { get; set; }
        public bool Connected { get; set; }
        public bool Enabled { get; set; }
    }

    public class RegistratorInfo
    {
        public string Name { get; set; }
        public int Sdn { get; set; }
        public bool IsActive { get; set; }
        public string HostName { get; set; }
        public int Port { get; set; }
        public int SocketPort { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool Connected { get; set; }
        public RegistratorState State { get; set; }
        public List<GuiCamInfo> AvailableCams { get; set; }
    }

    public class ShowAllCommandInfo
    {
        public bool Visible { get; set; }
    }

    public class PtzViewInfo
    {
        public int Handle { get; set; }
        public GuiCamInfo Camera { get; set; }
    }

    public class WindowInfo
    {
        public int Handle { get; set; }
        public bool EditedMode { get; set; }
    }

    public class PtzPresetCommandInfo
    {
        public int Sdn { get; set; }
        public int Preset { get; set; }
    }

    public class PtzCommandInfo
    {
        public int Sdn { get; set; }
        public PtzCommand Cmd { get; set; }
        public int Speed { get; set; }
    }

    /// <summary>
    /// Сведения о сервере распознавания
    /// </summary>
    public class RecognizeServerInfo
    {
    }
}
