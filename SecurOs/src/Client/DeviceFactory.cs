/*
 * Builds Device objects from DeviceModel instances by looking up the model's exact runtime type in
 * a static table of constructors, then initializes each new device before returning it. A model
 * type with no entry yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using SecurOs.Models;

namespace SecurOs.Client
{
    public static class DeviceFactory
    {
        /// <summary>
        /// Keys are matched by exact runtime type, so a subclass of a listed model finds no entry.
        /// Each lambda casts the model to its key type, and registrators are always built with the
        /// extra flag set to true.
        /// </summary>
        private static readonly Dictionary<Type, Func<DeviceModel, Device, IntDrvClass, Device>> _creationMap
            = new Dictionary<Type, Func<DeviceModel, Device, IntDrvClass, Device>>
            {
                {typeof(DriverModel), (model, parent, intDrv) => new DriverDevice((DriverModel) model, parent, intDrv)},
                {
                    typeof(RegistratorModel),
                    (model, parent, intDrv) => new Registrator((RegistratorModel) model, parent, intDrv, true)
                },
                {typeof(CameraModel), (model, parent, intDrv) => new Camera((CameraModel) model, parent, intDrv)}
            };


        /// <summary>
        /// Initialize runs only when the allocator returned a device, so callers get either an
        /// initialized device or null.
        /// </summary>
        public static Device Create(DeviceModel deviceModel, Device parent, IntDrvClass intDrv)
        {
            if (!_creationMap.TryGetValue(deviceModel.GetType(), out var deviceAllocator))
            {
                return null;
            }

            var device=deviceAllocator(deviceModel, parent, intDrv);
            if (device == null)
            {
                return device;
            }

            device.Initialize();
            return device;
        }
    }
}
