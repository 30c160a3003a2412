/*
 * Defines the configuration tree exchanged with the configuration window: driver, then
 * registrators, then cameras, then licences, with settings objects attached to the driver. Each
 * level keeps a typed Nested list and returns it through GetNested as the base type, treating a
 * null list as empty so a walk over the tree never meets null.
 */
using System.Collections.Generic;
using System.Linq;

namespace SecurOsModels.ConfigModels
{
    /// <summary>
    /// Внутренний вид устройства дерева конфигурации
    /// </summary>
    public enum InternalDevType
    {
        /// <summary>
        /// Driver is 0 and Registrator is 1.
        /// </summary>
        Driver,
        Registrator,
        /// <summary>
        /// Dvr is another name for 1, so it equals Registrator in every comparison and switch.
        /// </summary>
        Dvr = Registrator,
        /// <summary>
        /// Counting continues from Dvr's value, so Camera is 2 and License is 3.
        /// </summary>
        Camera,
        License
    }

    /// <summary>
    /// Устройство дерева конфигурации, как его передают окну конфигурации и обратно
    /// </summary>
    public abstract class DeviceInfoModel
    {
        public string Name { get; set; }
        /// <summary>
        /// Sdn and DevType are plain integers whose meaning is not defined here.
        /// </summary>
        public int Sdn { get; set; }
        public int DevType { get; set; }
        public bool IsActive { get; set; }
        public bool IsLicensed { get; set; }
        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }

        public abstract IEnumerable<DeviceInfoModel> GetNested();

        public abstract InternalDevType GetInternalType();
    }

    public class DriverInfoModel : DeviceInfoModel
    {
        public DriverSettings Settings { get; set; }
        public PolyscreenSettings ScreenSettings { get; set; }
        public List<RegistratorInfoModel> Nested { get; set; } = new List<RegistratorInfoModel>();

        /// <summary>
        /// The typed list is returned as IEnumerable of the base type through covariance; Nested
        /// set to null yields an empty sequence.
        /// </summary>
        public override IEnumerable<DeviceInfoModel> GetNested() => Nested ?? Enumerable.Empty<DeviceInfoModel>();

        public override InternalDevType GetInternalType() => InternalDevType.Driver;
    }

    public class RegistratorInfoModel : DeviceInfoModel
    {
        public string HostName { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public int HttpPort { get; set; }
        public int SocketPort { get; set; }
        public int RtspPort { get; set; }
        public bool IsRecognizeServer { get; set; }
        /// <summary>
        /// Cameras of this registrator; a deserialized null is handled by GetNested.
        /// </summary>
        public List<CameraInfoModel> Nested { get; set; } = new List<CameraInfoModel>();

        public override IEnumerable<DeviceInfoModel> GetNested() => Nested ?? Enumerable.Empty<DeviceInfoModel>();

        public override InternalDevType GetInternalType() => InternalDevType.Registrator;
    }

    /// <summary>
    /// Камера; новая получает те же значения, что и драйвер для незаданных настроек
    /// </summary>
    public class CameraInfoModel : DeviceInfoModel
    {
        public int Input { get; set; }
        /// <summary>
        /// Alarms, approach as entrance and internal classification start enabled for a new camera.
        /// </summary>
        public bool AlarmEnabled { get; set; } = true;
        public bool AnalyticEnabled { get; set; }
        public bool TokenRecognitionEnabled { get; set; }
        public bool FullSpeedRecognizerType { get; set; }
        public bool ApporoachIsEntrance { get; set; } = true;
        public bool EntranceIsForbiddenDirection { get; set; }
        public bool DepartureIsForbiddenDirection { get; set; }
        public bool UseInternalClasification { get; set; } = true;
        public bool SaveEventImage { get; set; }
        public bool CompressEventImage { get; set; } = true;
        /// <summary>
        /// Quality 50 and compression on are the starting values for a new camera's event images.
        /// </summary>
        public int CompressImageQuality { get; set; } = 50;
        /// <summary>
        /// A new camera records for 10 seconds, with no pre-recording because PreArchiveRecordTime
        /// defaults to 0.
        /// </summary>
        public int ArchiveRecordTime { get; set; } = 10;
        public int PreArchiveRecordTime { get; set; }
        public List<LicenseInfoModel> Nested { get; set; } = new List<LicenseInfoModel>();

        public override IEnumerable<DeviceInfoModel> GetNested() => Nested ?? Enumerable.Empty<DeviceInfoModel>();

        public override InternalDevType GetInternalType() => InternalDevType.Camera;
    }

    public class LicenseInfoModel : DeviceInfoModel
    {
        /// <summary>
        /// Typed as the base class, so a licence may hold devices of any kind.
        /// </summary>
        public List<DeviceInfoModel> Nested { get; set; } = new List<DeviceInfoModel>();

        public override IEnumerable<DeviceInfoModel> GetNested() => Nested ?? Enumerable.Empty<DeviceInfoModel>();

        public override InternalDevType GetInternalType() => InternalDevType.License;
    }

    /// <summary>
    /// Конфигурация всех драйверов
    /// </summary>
    public class ConfigInfoModel
    {
        /// <summary>
        /// No initializer, so the list stays null until it is set or filled by deserialization.
        /// </summary>
        public List<DriverInfoModel> DriverInfoModels { get; set; }
    }

    /// <summary>
    /// Локальные настройки драйвера (файл JSON)
    /// </summary>
    public class DriverSettings
    {
        /// <summary>
        /// False unless the settings file turns it on.
        /// </summary>
        public bool EnabledDebugMsg { get; set; }
    }

    /// <summary>
    /// Настройки полиэкрана (файл XML)
    /// </summary>
    public class PolyscreenSettings
    {
    }
}
