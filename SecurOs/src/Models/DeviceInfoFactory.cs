/*
 * Turns a tree of device models into a tree of info models. Create looks up a builder by the
 * model's exact runtime type. Each builder copies the device's fields, queries its licence state
 * through CheckDeviceLicense, and recurses over its children with Create. The casts in the
 * builders encode the expected tree: a driver holds recorders, recorders hold cameras, and cameras
 * hold licences.
 */
using SecurOsModels.ConfigModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SecurOs.Models
{
    public class DeviceInfoFactory
    {
        /// <summary>
        /// Keys are exact types matched by GetType, so a subclass of a mapped model is not found,
        /// and Create returns null for it.
        /// </summary>
        private static readonly Dictionary<Type, Func<DeviceModel, DeviceInfoModel>> CreationMap =
            new Dictionary<Type, Func<DeviceModel, DeviceInfoModel>>
            {
                [typeof(DriverModel)] = device =>
                {
                    // Each child is cast to RegistratorInfoModel. A child of another mapped type
                    // makes the cast throw, and an unmapped child gives a null entry.
                    return new DriverInfoModel
                    {
                        Name = device.Name,
                        Sdn = device.SDN,
                        DevType = device.CoreDevice.DevType,
                        Settings = (device as DriverModel).DrvSettings,
                        ScreenSettings = (device as DriverModel).ScreenSettings,
                        IsActive = device.IsActive,
                        IsLicensed = device.CheckDeviceLicense(),
                        IsSelected = device.IsSelected,
                        IsExpanded = device.IsExpanded,
                        Nested = device.NestedDeviceList.Select(x => (RegistratorInfoModel)Create(x)).ToList()
                    };
                },
                [typeof(RegistratorModel)] = device =>
                {
                    // IsRecognizeServer is always false here, and children must map to
                    // CameraInfoModel. The as casts cannot fail, because this builder runs only
                    // for a RegistratorModel.
                    return new RegistratorInfoModel
                    {
                        Name = device.Name,
                        Sdn = device.SDN,
                        IsActive = device.IsActive,
                        DevType = device.CoreDevice.DevType,
                        HostName = (device as RegistratorModel).Host,
                        Login = (device as RegistratorModel).Login,
                        Password = (device as RegistratorModel).Password,
                        Port = (device as RegistratorModel).Port,
                        IsLicensed = device.CheckDeviceLicense(),
                        HttpPort = (device as RegistratorModel).HttpPort,
                        SocketPort = (device as RegistratorModel).SocketPort,
                        RtspPort = (device as RegistratorModel).RtspPort,
                        IsSelected = device.IsSelected,
                        IsExpanded = device.IsExpanded,
                        IsRecognizeServer = false,
                        Nested = device.NestedDeviceList.Select(x => (CameraInfoModel)Create(x)).ToList()
                    };
                },
                [typeof(CameraModel)] = device =>
                {
                    // Reads every camera option through the CameraModel properties, so unset
                    // options arrive as their defaults. IsActive is read through a DeviceModel
                    // reference, so it reflects CoreDevice.IsActive, not CameraModel's own flag.
                    return new CameraInfoModel
                    {
                        Name = device.Name,
                        Sdn = device.SDN,
                        IsActive = device.IsActive,
                        Input = (device as CameraModel).Input,
                        DevType = device.CoreDevice.DevType,
                        AlarmEnabled = (device as CameraModel).AlarmEnabled,
                        AnalyticEnabled = (device as CameraModel).AnalyticEnabled,
                        TokenRecognitionEnabled = (device as CameraModel).TokenRecognitionEnabled,
                        FullSpeedRecognizerType = (device as CameraModel).FullSpeedRecognizerType,
                        ApporoachIsEntrance = (device as CameraModel).ApporoachIsEntrance,
                        EntranceIsForbiddenDirection = (device as CameraModel).EntranceIsForbiddenDirection,
                        DepartureIsForbiddenDirection = (device as CameraModel).DepartureIsForbiddenDirection,
                        UseInternalClasification = (device as CameraModel).UseInternalClasification,
                        CompressEventImage = (device as CameraModel).CompressEventImage,
                        SaveEventImage = (device as CameraModel).SaveEventImage,
                        CompressImageQuality = (device as CameraModel).CompressImageQuality,
                        IsLicensed = device.CheckDeviceLicense(),
                        IsSelected = device.IsSelected,
                        IsExpanded = device.IsExpanded,
                        ArchiveRecordTime = (device as CameraModel).ArchiveRecordTime,
                        PreArchiveRecordTime = (device as CameraModel).PreArchiveRecordTime,
                        Nested = device.NestedDeviceList.Select(x => (LicenseInfoModel)Create(x)).ToList()
                    };
                },
                [typeof(LicenseModel)] = device =>
                {
                    // Children are converted without a cast, so any mapped type, or null, may
                    // appear in the licence's list.
                    return new LicenseInfoModel
                    {
                        Name = device.Name,
                        Sdn = device.SDN,
                        IsActive = device.IsActive,
                        DevType = device.CoreDevice.DevType,
                        IsLicensed = device.CheckDeviceLicense(),
                        IsSelected = device.IsSelected,
                        IsExpanded = device.IsExpanded,
                        Nested = device.NestedDeviceList.Select(Create).ToList()
                    };
                }
            };

        /// <summary>
        /// Returns null for an unmapped type, and a null deviceModel throws at GetType. For a
        /// driver with two recorders, each holding one camera, the call builds one DriverInfoModel
        /// holding two RegistratorInfoModels, each holding one CameraInfoModel.
        /// </summary>
        public static DeviceInfoModel Create(DeviceModel deviceModel)
        {
            if (CreationMap.TryGetValue(deviceModel.GetType(), out var creator))
                return creator(deviceModel);
            return null;
        }
    }
}
