/*
 * Wraps a camera device of the core device tree. Most camera options are stored in the core
 * device's parameter store under the property's own name, and a default is returned while a key is
 * absent. Input maps to the core device's address. UpdateModel copies an edited CameraInfoModel
 * back into the device, and licence children are added through the base AddNestedDevice using the
 * hooks overridden here.
 */
using ESProm.Bastion.IKDv2;
using Fors.Bastion.Com;
using Newtonsoft.Json.Linq;
using SecurOs.Common;
using SecurOsModels;
using SecurOsModels.ConfigModels;
using System;

namespace SecurOs.Models
{
    public class CameraModel : DeviceModel
    {
        public CameraModel(IBSubDevice coreDevice, DeviceModel parent, IBCore2 core) : base(coreDevice, parent, core)
        {
            // Runs after the base constructor has built the child models. It writes the camera
            // type into the parameter store each time a model wraps the device.
            InternalType = InternalDevType.Camera;
        }

        /// <summary>
        /// Hides DeviceModel.IsActive. Code holding a CameraModel reference reads this in-memory
        /// flag, while code holding a DeviceModel reference reads and writes CoreDevice.IsActive;
        /// DeviceInfoFactory and base.UpdateModel both use a DeviceModel reference.
        /// </summary>
        public bool IsActive { get; set; }

        public int Input
        {
            get => CoreDevice.Address;
            set => CoreDevice.Address = value;
        }


        /// <summary>
        /// Keys come from nameof, so renaming any of these properties changes the stored key, and
        /// existing values fall back to their defaults; for example, AlarmEnabled reads true until
        /// it is first written.
        /// </summary>
        public bool AlarmEnabled
        {
            get => SpecificParams.ReadBool(nameof(AlarmEnabled), true);
            set => SpecificParams.WriteBool(nameof(AlarmEnabled), value);
        }

        public int ArchiveRecordTime
        {
            get => SpecificParams.ReadInt(nameof(ArchiveRecordTime), 10);
            set => SpecificParams.WriteInt(nameof(ArchiveRecordTime), value);
        }

        public int PreArchiveRecordTime
        {
            get => SpecificParams.ReadInt(nameof(PreArchiveRecordTime), 0);
            set => SpecificParams.WriteInt(nameof(PreArchiveRecordTime), value);
        }

    public bool AnalyticEnabled
        {
            get => SpecificParams.ReadBool(nameof(AnalyticEnabled), false);
            set => SpecificParams.WriteBool(nameof(AnalyticEnabled), value);
        }

        public bool TokenRecognitionEnabled
        {
            get => SpecificParams.ReadBool(nameof(TokenRecognitionEnabled), false);
            set => SpecificParams.WriteBool(nameof(TokenRecognitionEnabled), value);
        }

        public bool FullSpeedRecognizerType
        {
            get => SpecificParams.ReadBool(nameof(FullSpeedRecognizerType), false);
            set => SpecificParams.WriteBool(nameof(FullSpeedRecognizerType), value);
        }

        public bool ApporoachIsEntrance
        {
            get => SpecificParams.ReadBool(nameof(ApporoachIsEntrance), true);
            set => SpecificParams.WriteBool(nameof(ApporoachIsEntrance), value);
        }

        public bool EntranceIsForbiddenDirection
        {
            get => SpecificParams.ReadBool(nameof(EntranceIsForbiddenDirection), false);
            set => SpecificParams.WriteBool(nameof(EntranceIsForbiddenDirection), value);
        }

        public bool DepartureIsForbiddenDirection
        {
            get => SpecificParams.ReadBool(nameof(DepartureIsForbiddenDirection), false);
            set => SpecificParams.WriteBool(nameof(DepartureIsForbiddenDirection), value);
        }

        public bool UseInternalClasification
        {
            get => SpecificParams.ReadBool(nameof(UseInternalClasification), true);
            set => SpecificParams.WriteBool(nameof(UseInternalClasification), value);
        }

        public bool SaveEventImage
        {
            get => SpecificParams.ReadBool(nameof(SaveEventImage), false);
            set => SpecificParams.WriteBool(nameof(SaveEventImage), value);
        }

        public bool CompressEventImage
        {
            get => SpecificParams.ReadBool(nameof(CompressEventImage), true);
            set => SpecificParams.WriteBool(nameof(CompressEventImage), value);
        }

        public int CompressImageQuality
        {
            get => SpecificParams.ReadInt(nameof(CompressImageQuality), 50);
            set => SpecificParams.WriteInt(nameof(CompressImageQuality), value);
        }

        /// <summary>
        /// Requires a CameraInfoModel: the as cast gives null for any other type, and the first
        /// read throws. The base call runs first, so the name, active state and tree flags are set
        /// before the camera fields.
        /// </summary>
        public override void UpdateModel(DeviceInfoModel model)
        {
            base.UpdateModel(model);
            var m = model as CameraInfoModel;
            AlarmEnabled = m.AlarmEnabled;
            Input = m.Input;
            ArchiveRecordTime = m.ArchiveRecordTime;
            PreArchiveRecordTime = m.PreArchiveRecordTime;
            AnalyticEnabled = m.AnalyticEnabled;
            TokenRecognitionEnabled = m.TokenRecognitionEnabled;
            FullSpeedRecognizerType = m.FullSpeedRecognizerType;
            ApporoachIsEntrance = m.ApporoachIsEntrance;
            EntranceIsForbiddenDirection = m.EntranceIsForbiddenDirection;
            DepartureIsForbiddenDirection = m.DepartureIsForbiddenDirection;
            UseInternalClasification = m.UseInternalClasification;
            SaveEventImage = m.SaveEventImage;
            CompressEventImage = m.CompressEventImage;
            CompressImageQuality = m.CompressImageQuality;
        }

        /// <summary>
        /// Does not call the base, so no internal type is written here; the LicenseModel
        /// constructor writes it when Create wraps the new child. A failure while naming or hiding
        /// the device is logged, and the add continues.
        /// </summary>
        protected override void PrepareNewNestedCoreDevice(IBSubDevice newCoreDevice, DeviceInfoModel model)
        {
            try
            {
                newCoreDevice.Name = model.Name;
                newCoreDevice.Visible = false;
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
            }
        }

        /// <summary>
        /// Licence identifier reported for cameras; the base returns 0.
        /// </summary>
        public override uint GetLicenseId() => DriverConst.CamLicenseId;

        protected override int GetTypeForNestedDevice()
        {
            // Matches the licence branch in DeviceModel.Create.
            return DevTypeCode.Virtual1;
        }
    }
}
