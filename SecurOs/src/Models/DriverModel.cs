/*
 * Root model for the driver device. It holds driver and screen settings in memory rather than in
 * the parameter store, and adds recorders as its children.
 */
using SecurOs.Common;
using SecurOsModels;
using SecurOsModels.ConfigModels;
using System;
using Fors.Bastion.Com;
using ESProm.Bastion.IKDv2;

namespace SecurOs.Models
{
    public class DriverModel : DeviceModel
    {
        public DriverSettings DrvSettings { get; set; } = new DriverSettings();

        public PolyscreenSettings ScreenSettings { get; set; } = new PolyscreenSettings();

        public DriverModel(IBSubDevice coreDevice, DeviceModel parent, IBCore2 core) : 
            base(coreDevice, parent, core)
        {
            IsSelected = true;
            IsExpanded = true;
            InternalType = InternalDevType.Driver;
        }

        protected override void PrepareNewNestedCoreDevice(IBSubDevice coreDevice, DeviceInfoModel model)
        {
            try
            {
                // Writes the internal type from the info model before naming the device. Any
                // failure is logged, and the new child is still wrapped.
                base.PrepareNewNestedCoreDevice(coreDevice, model);
                coreDevice.Name = model.Name;
            }
            catch(Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
            }
        }

        protected override int GetTypeForNestedDevice()
        {
            // Matches the recorder branch in DeviceModel.Create.
            return DevTypeCode.Server;
        }

        public override void UpdateModel(DeviceInfoModel model)
        {
            base.UpdateModel(model);
            // Requires a DriverInfoModel; otherwise the as cast gives null and this line throws.
            // The settings objects are taken from the info model as they are.
            DrvSettings = (model as DriverInfoModel).Settings;
            ScreenSettings = (model as DriverInfoModel).ScreenSettings;
        }
    }
}
