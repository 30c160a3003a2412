/*
 * Leaf model for licence devices, reporting the analytic licence identifier.
 */
using ESProm.Bastion.IKDv2;
using Fors.Bastion.Com;
using Newtonsoft.Json;
using SecurOs.Common;
using SecurOsModels;
using SecurOsModels.ConfigModels;
using System;

namespace SecurOs.Models
{
    internal class LicenseModel : DeviceModel
    {
        public LicenseModel(IBSubDevice coreDevice, DeviceModel parent, IBCore2 core) : base(coreDevice, parent, core)
        {
            InternalType = InternalDevType.License;
        }

        protected override int GetTypeForNestedDevice()
        {
            // Licence devices take no children, so AddNestedDevice throws here before any core
            // child is created.
            throw new NotSupportedException();
        }

        public override uint GetLicenseId() => DriverConst.AnalyticLicenseId;
    }
}
