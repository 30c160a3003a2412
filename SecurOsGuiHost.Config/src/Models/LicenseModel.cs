/*
 * License node in the device tree that holds only base-class state and reports the License type.
 * It throws NotSupportedException for a nested type code, so AddNestedDevice fails unless an info
 * object is passed in.
 */
using SecurOsModels;
using SecurOsModels.ConfigModels;
using System;

namespace SecurOsGuiHost.Config.Models
{
    public class LicenseModel : DeviceModel
    {
        public LicenseModel(DeviceInfoModel info, IClientProxySdk sdk)
            : base(info, sdk)
        {
        }

        protected override int GetTypeCodeForNestedDevice()
        {
            throw new NotSupportedException();
        }

        public override InternalDevType GetInternalDevType()
        {
            return InternalDevType.License;
        }
    }
}
