/*
 * Driver-level node whose children are DVR models. The constructor requires a DriverInfoModel,
 * copies its driver and polyscreen settings, and builds a child model for each nested info. When a
 * child is added later, the override fills a registrator with default connection values and a
 * unique numbered name. It logs any failure instead of rethrowing it, so AddNestedDevice still
 * appends a child that was not prepared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SecurOsModels;
using SecurOsModels.ConfigModels;

namespace SecurOsGuiHost.Config.Models
{
    public class DriverModel : DeviceModel
    {
        public DriverModel(DeviceInfoModel model, IClientProxySdk clientSdk)
            : base(model, clientSdk)

        {
            // Replaces the empty list the base constructor already created.
            _nestedDeviceList = new List<DeviceModel>();

            // The direct cast throws InvalidCastException if the info is of another type.
            var driverDevice = (DriverInfoModel)model;

            DrvSettings = driverDevice.Settings;
            ScreenSettings = driverDevice.ScreenSettings;

            // With Nested null, i < null is false and the loop is skipped.
            for (int i = 0; i < driverDevice.Nested?.Count; i++)
            {
                _nestedDeviceList.Add(DeviceModelFactory.Create(driverDevice.Nested[i], Sdk));
            }
        }

        public DriverSettings DrvSettings { get; set; }
        public PolyscreenSettings ScreenSettings { get; set; }


        /// <summary>
        /// Fills loopback defaults and a name; a null argument throws, which the caller catches and
        /// logs.
        /// </summary>
        private void PrepareModel(DvrModel dvrModel)
        {
            if (dvrModel == null)
            {
                throw new InvalidOperationException("Модель должна быть задана");
            }

            dvrModel.Login = "guest";
            dvrModel.Password = "guest";
            dvrModel.Port = 8888;
            dvrModel.RtspPort = 554;
            dvrModel.HttpPort = 81;
            dvrModel.SocketPort = 8080;
            dvrModel.Host = "127.0.0.1";
            
            // Names compare case-insensitively; with siblings named "Видеорегистратор 1" and
            // "видеорегистратор 2", count climbs to 3.
            var count = 1;
            var tempName = $"Видеорегистратор {count}";
            if (!HasNestedDevice)
            {
                dvrModel.Name = tempName;
                return;
            }
            while (true)
            {
                if (NestedDeviceList.All(x => !string.Equals(x.Name, tempName, StringComparison.OrdinalIgnoreCase)))
                {
                    dvrModel.Name = tempName;
                    return;
                }
                tempName = $"Видеорегистратор {++count}";
            }
        }

        /// <summary>
        /// Any child type other than Registrator throws here and is only logged, so that child is
        /// still added unprepared.
        /// </summary>
        protected override void PrepareNewNestedDeviceModel(DeviceModel deviceModel)
        {
            try
            {
                base.PrepareNewNestedDeviceModel(deviceModel);
                switch (deviceModel.GetInternalDevType())
                {
                    case InternalDevType.Registrator:
                        PrepareModel(deviceModel as DvrModel);
                        break;
                    default:
                        throw new InvalidEnumArgumentException(
                            $"Неверное значение типа для вложенного устройства {deviceModel.GetInternalDevType()}");
                }
            }
            catch (Exception e)
            {
                Logger.WriteEntry($"{e.Message}\n{e.StackTrace}\n{e.InnerException}", LoggerMsgLevel.Release);
            }
        }

        protected override int GetTypeCodeForNestedDevice()
        {
            // Children are created with the Server icon type code.
            return (int)Icons.DevType.Server;
        }

        public override InternalDevType GetInternalDevType()
        {
            return InternalDevType.Driver;
        }


    }
}
