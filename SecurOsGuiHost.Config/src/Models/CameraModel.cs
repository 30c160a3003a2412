/*
 * Turns a CameraInfoModel received from the driver into the editable camera node of the
 * configuration tree. Every setting is copied into its own property, and each nested info model
 * becomes a child model through DeviceModelFactory. The analytics licence is the first licence
 * among those children, and AddAnalyticLicense adds one through the base class.
 */
using System.Linq;
using SecurOsModels.ConfigModels;

namespace SecurOsGuiHost.Config.Models
{
    /// <summary>
    /// Камера видеосервера в дереве конфигурации; её вложенное устройство - лицензия аналитики
    /// </summary>
    public class CameraModel : DeviceModel
    {
        public CameraModel(DeviceInfoModel model, IClientProxySdk clientSdk) : base(model, clientSdk)
        {
            // The cast throws InvalidCastException if the info is not a CameraInfoModel.
            var camDevice = (CameraInfoModel)model;
            Input = camDevice.Input;
            AlarmEnabled = camDevice.AlarmEnabled;
            AnalyticEnabled = camDevice.AnalyticEnabled;
            TokenRecognitionEnabled = camDevice.TokenRecognitionEnabled;
            FullSpeedRecognizerType = camDevice.FullSpeedRecognizerType;
            ApporoachIsEntrance = camDevice.ApporoachIsEntrance;
            EntranceIsForbiddenDirection = camDevice.EntranceIsForbiddenDirection;
            DepartureIsForbiddenDirection = camDevice.DepartureIsForbiddenDirection;
            UseInternalClasification = camDevice.UseInternalClasification;
            SaveEventImage = camDevice.SaveEventImage;
            CompressEventImage = camDevice.CompressEventImage;
            CompressImageQuality = camDevice.CompressImageQuality;
            ArchiveRecordTime = camDevice.ArchiveRecordTime;
            PreArchiveRecordTime = camDevice.PreArchiveRecordTime;

            // When Nested is null, the lifted comparison i < null is false, so the loop is skipped
            // instead of throwing.
            for (int i = 0; i < camDevice.Nested?.Count; i++)
            {
                // The factory chooses each child's model type; the same clientSdk is passed down.
                _nestedDeviceList.Add(DeviceModelFactory.Create(camDevice.Nested[i], clientSdk));
            }
        }

        /// <summary>
        /// Settings are plain copies, so edits here do not reach the info model they came from.
        /// </summary>
        public int Input { get; set; }
        public bool AlarmEnabled { get; set; }
        public bool AnalyticEnabled { get; set; }
        public bool TokenRecognitionEnabled { get; set; }
        public bool FullSpeedRecognizerType { get; set; }
        public bool ApporoachIsEntrance { get; set; }
        public bool EntranceIsForbiddenDirection { get; set; }
        public bool DepartureIsForbiddenDirection { get; set; }
        public bool UseInternalClasification { get; set; }
        public bool SaveEventImage { get; set; }
        public bool CompressEventImage { get; set; }
        public int CompressImageQuality { get; set; }
        public int ArchiveRecordTime { get; set; }
        public int PreArchiveRecordTime { get; set; }

        /// <summary>
        /// Лицензия аналитики камеры
        /// </summary>
        public LicenseModel AnalyticLicense => NestedDeviceList.OfType<LicenseModel>().FirstOrDefault();

        public void AddAnalyticLicense()
        {
            // The new licence is created by the base class from the type code this class reports
            // below.
            AddNestedDevice(InternalDevType.License);
        }

        protected override int GetTypeCodeForNestedDevice()
        {
            // A licence device has the Virtual1 type.
            return (int)Icons.DevType.Virtual1;
        }

        public override InternalDevType GetInternalDevType()
        {
            // Reported as Camera whatever the info model's own type says.
            return InternalDevType.Camera;
        }
    }
}
