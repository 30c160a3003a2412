namespace SecurOsGuiHost.Config.Models
{
    using System;
    using System.Collections.Generic;
    using SecurOsModels.ConfigModels;

    /// <summary>
    /// The device model factory.
    /// </summary>
    public static class DeviceModelFactory
    {
        /// <summary>
        /// Таблица отображения сконфигурированных устройств в "живые" источники.
        /// </summary>
        private static readonly Dictionary<Type, Func<DeviceInfoModel, IClientProxySdk, DeviceModel>> CreationMap =
            new Dictionary<Type, Func<DeviceInfoModel, IClientProxySdk, DeviceModel>>
                {
                    { typeof(DriverInfoModel), (info, sdk) => new DriverModel(info, sdk) },
                    { typeof(LicenseInfoModel), (info, sdk) => new LicenseModel(info, sdk) },
                    { typeof(RegistratorInfoModel), (info, sdk) => new DvrModel(info, sdk) },
                    { typeof(CameraInfoModel), (info, sdk) => new CameraModel(info, sdk) }
                };

        /// <summary>
        /// Возвращает объект внутреннего представления по объекту конфигурации.
        /// </summary>
        /// <param name="model">
        /// Объект конфигурации.
        /// </param>
        /// <param name="sdk">
        /// Объект прокси-сдк.
        /// </param>
        /// <returns>
        /// Объект внутреннего представления.
        /// </returns>
        public static DeviceModel Create(DeviceInfoModel model, IClientProxySdk sdk)
        {
            // Lookup uses the exact runtime type, so a subclass of a listed record class finds no
            // entry and null is returned instead of an exception; callers must check for null. A
            // null model throws NullReferenceException.
            return CreationMap.TryGetValue(model.GetType(), out var create) ? create.Invoke(model, sdk) : null;
        }
    }
}
