/*
 * Turns live device models into configuration objects that can be written out, and creates empty
 * configuration objects when reading a configuration back. The first Create walks a device tree
 * recursively. Each branch copies the shared fields (name, Sdn, DevType, active, licensed,
 * selected, expanded flags), then its type-specific fields, and then maps the nested device list
 * through Create again. The second Create builds a bare object from a type code and an internal
 * type. Both methods throw NotImplementedException for any internal type outside License, Driver,
 * Dvr and Camera.
 */
namespace SecurOsGuiHost.Config.Models
{
    using System;
    using System.Linq;
    using SecurOsModels;
    using SecurOsModels.ConfigModels;

    /// <summary>
    /// The device info factory.
    /// </summary>
    public class DeviceInfoFactory
    {
        /// <summary>
        /// Создает объект конфигурации источников, которые
        /// поместятся в файл конфигурации.
        /// </summary>
        /// <param name="device">
        /// Устройство.
        /// </param>
        /// <returns>
        /// Объект конфигурации источника.
        /// </returns>
        public static DeviceInfoModel Create(DeviceModel device)
        {
            // The branch is chosen from GetInternalDevType(), not from the object's runtime class.
            // The `as` casts in each branch depend on the device also being the matching model
            // class (DriverModel, DvrModel or CameraModel). If it is not, the cast yields null and
            // reading its members throws.
            switch (device.GetInternalDevType())
            {
                // License children go through Create with no cast, so each child keeps the info
                // type its own branch returns.
                case InternalDevType.License:
                    return new LicenseInfoModel
                               {
                                   Name = device.Name,
                                   Sdn = device.Sdn,
                                   DevType = device.DevType,
                                   IsActive = device.IsActive,
                                   IsLicensed = device.IsDeviceLicensed,
                                   IsSelected = device.IsSelected,
                                   IsExpanded = device.IsExpanded,
                                   Nested = device.NestedDeviceList.Select(Create).ToList()
                               };
                // Children are cast to RegistratorInfoModel, so every nested device of a driver
                // must resolve to the Dvr branch. Otherwise ToList throws InvalidCastException
                // part way through the recursion. For example, a driver holding two DVRs, each
                // with one camera, yields one DriverInfoModel with two RegistratorInfoModels, each
                // holding one CameraInfoModel.
                case InternalDevType.Driver:
                    return new DriverInfoModel
                               {
                                   Name = device.Name,
                                   Sdn = device.Sdn,
                                   DevType = device.DevType,
                                   IsActive = device.IsActive,
                                   Settings = (device as DriverModel).DrvSettings,
                                   ScreenSettings = (device as DriverModel).ScreenSettings,
                                   IsLicensed = device.IsDeviceLicensed,
                                   IsSelected = device.IsSelected,
                                   IsExpanded = device.IsExpanded,
                                   Nested = device.NestedDeviceList.Select(x => (RegistratorInfoModel)Create(x)).ToList()
                               };
                // IsRecognizeServer is always false here and is not read from the device. The
                // nested devices must resolve to the Camera branch for the cast to CameraInfoModel
                // to succeed.
                case InternalDevType.Dvr:
                    return new RegistratorInfoModel
                               {
                                   Name = device.Name,
                                   Sdn = device.Sdn,
                                   IsActive = device.IsActive,
                                   DevType = device.DevType,
                                   HostName = (device as DvrModel).Host,
                                   Port = (device as DvrModel).Port,
                                   HttpPort = (device as DvrModel).HttpPort,
                                   SocketPort = (device as DvrModel).SocketPort,
                                   Password = (device as DvrModel).Password,
                                   Login = (device as DvrModel).Login,
                                   RtspPort = (device as DvrModel).RtspPort,
                                   IsLicensed = device.IsDeviceLicensed,
                                   IsSelected = device.IsSelected,
                                   IsExpanded = device.IsExpanded,
                                   IsRecognizeServer = false,
                                   Nested = device.NestedDeviceList.Select(x => (CameraInfoModel)Create(x)).ToList()
                               };
                // Only CameraModel carries the recognition, direction, image-compression and
                // archive-time settings copied here. Nested devices must resolve to the License
                // branch, because each one is cast to LicenseInfoModel.
                case InternalDevType.Camera:
                    return new CameraInfoModel
                               {
                                   Name = device.Name,
                                   Sdn = device.Sdn,
                                   IsActive = device.IsActive,
                                   DevType = device.DevType,
                                   Input = (device as CameraModel).Input,
                                   AlarmEnabled = (device as CameraModel).AlarmEnabled,
                                   AnalyticEnabled = (device as CameraModel).AnalyticEnabled,
                                   TokenRecognitionEnabled = (device as CameraModel).TokenRecognitionEnabled,
                                   FullSpeedRecognizerType = (device as CameraModel).FullSpeedRecognizerType,
                                   ApporoachIsEntrance = (device as CameraModel).ApporoachIsEntrance,
                                   EntranceIsForbiddenDirection = (device as CameraModel).EntranceIsForbiddenDirection,
                                   DepartureIsForbiddenDirection = (device as CameraModel).DepartureIsForbiddenDirection,
                                   UseInternalClasification = (device as CameraModel).UseInternalClasification,
                                   SaveEventImage = (device as CameraModel).SaveEventImage,
                                   CompressEventImage = (device as CameraModel).CompressEventImage,
                                   CompressImageQuality = (device as CameraModel).CompressImageQuality,
                                   IsLicensed = device.IsDeviceLicensed,
                                   IsSelected = device.IsSelected,
                                   IsExpanded = device.IsExpanded,
                                   ArchiveRecordTime = (device as CameraModel).ArchiveRecordTime,
                                   PreArchiveRecordTime = (device as CameraModel).PreArchiveRecordTime,
                                   Nested = device.NestedDeviceList.Select(x => (LicenseInfoModel)Create(x)).ToList()
                               };
            }

            // Reached only when the internal type matches none of the four cases. The message
            // reports the numeric DevType, not the internal type.
            throw new NotImplementedException($"Не поддерживаемый тип {device.DevType}");
        }

        /// <summary>
        /// Фабрика для десериализации конфигурации.
        /// </summary>
        /// <param name="devTypeCode">
        /// Код устройства (драйвера, регистратора и т.п.).
        /// </param>
        /// <param name="nestedDevType">
        /// Тип вложенного устройства.
        /// </param>
        /// <returns>
        /// Созданный объект конфигурации устройства.
        /// </returns>
        /// <exception cref="NotImplementedException">
        /// Исключение если устройство не поддерживается.
        /// </exception>
        public static DeviceInfoModel Create(int devTypeCode, InternalDevType nestedDevType)
        {
            // Unlike the first Create, no data is copied here. Only DevType is set, and every
            // other property keeps its initializer default, to be filled in afterwards by whatever
            // reads the configuration. For example, Create(code, InternalDevType.Camera) returns a
            // CameraInfoModel whose DevType equals code and whose Nested list is not set by this
            // method.
            switch (nestedDevType)
            {
                case InternalDevType.License:
                    return new LicenseInfoModel
                               {
                                   DevType = devTypeCode
                               };
                case InternalDevType.Driver:
                    return new DriverInfoModel
                               {
                                   DevType = devTypeCode
                               };
                // IsRecognizeServer is set to false, the same value the first Create gives
                // registrators.
                case InternalDevType.Dvr:
                    return new RegistratorInfoModel
                    {
                        DevType = devTypeCode,
                        IsRecognizeServer = false
                    };
                case InternalDevType.Camera:
                    return new CameraInfoModel
                               {
                                   DevType = devTypeCode
                               };
            }

            // The message carries both the internal type and the code, because either one alone
            // may not identify the unsupported entry.
            throw new NotImplementedException($"Не поддерживаемый тип {nestedDevType} код {devTypeCode}");
        }
    }
}
