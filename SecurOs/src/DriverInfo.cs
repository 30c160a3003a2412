/*
 * COM-registered descriptor that tells the host this driver's id and the CLSID of DriverClass. On
 * registration and unregistration it adds or removes the Implemented Categories key that marks the
 * class with the IBCustomDeviceClass category.
 */
using System;
using System.Runtime.InteropServices;
using Fors.Bastion.Com;
using Microsoft.Win32;

namespace SecurOs
{
    [Guid("CD3239CA-02B9-4ED0-B3F4-F24041DF1822")]
    [ComVisible(true)]
    public class DriverInfo : IBDriverInfo2
    {
        public string Version()
        {
            throw new System.NotImplementedException();
        }

        public object GetVersionsHistory(string aCurrentVersions)
        {
            throw new System.NotImplementedException();
        }

        public object GetScriptForVersion(string aVersion)
        {
            throw new System.NotImplementedException();
        }

        public int DRIVERID => Common.DriverConst.DriverId;

        public Guid DriverClassCLSID => typeof (DriverClass).GUID;

        [ComRegisterFunction]
        public static void Reg(Type t)
        {
            // {0:B} formats each GUID with braces, so the key reads CLSID\{class guid}\Implemented
            // Categories\{category guid}; the returned key is disposed at once.
            Registry.ClassesRoot.CreateSubKey(string.Format("CLSID\\{0:B}\\Implemented Categories\\{1:B}",
                typeof(DriverInfo).GUID, typeof(IBCustomDeviceClass).GUID))?.Dispose();
        }

        [ComUnregisterFunction]
        public static void Unreg(Type t)
        {
            try
            {
                // Deletes the whole category subtree for the unregistered type; errors such as a
                // missing key are ignored.
                Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + t.GUID.ToString("B") + "\\Implemented Categories");
            }
            catch
            {
                // ignored
            }
        }
    }
}
