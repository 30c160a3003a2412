/*
 * COM-creatable entry point the host uses to get the driver's objects. It makes a new
 * DriverInstance for each CreateInst call. It also makes a DriverClient in CreateClient, keeps it,
 * and forwards remote control, window, menu and reload requests to it. The host assigns Core, and
 * both created objects read it back through this class in their constructors, so Core has to be
 * set first. The constructor hooks assembly resolution so listed dependency DLLs load from this
 * assembly's own folder.
 */
using Fors.Bastion.Com;
using SecurOs.Common;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ESProm.Addons.NDebug.Common;

namespace SecurOs
{
    [Guid("B0EC3825-C1A8-4A69-9530-49AD08894973")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DriverClass : IBCustomDeviceClass
    {
        /// <summary>
        /// Set only through the Core property, which casts the value to IBCore.
        /// </summary>
        private IBCore _core;
        /// <summary>
        /// Null until CreateClient runs; RemoteControlDevice and GetDeviceNoForMenu use it without
        /// a check, while ReloadConfig returns early when it is null.
        /// </summary>
        private DriverClient _client;

        public DriverClass()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // A full name such as "Foo, Version=..., Culture=..." yields "Foo", which is then
            // loaded as Foo.dll from this assembly's folder.
            var name = args.Name.Split(',').FirstOrDefault();

            if (DriverConst.DependencyList.Contains(name))
            {
                try
                {
                    return Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), name + ".dll"));
                    
                }
                catch (Exception)
                {
                    Utils.SendDebugMessage("Не удалось разрешить зависимость " + name, NDebugColor.DarkGoldenrod);
                }
            }

            // Null tells the runtime this handler did not resolve the name.
            return null;
        }

        public object CreateInst(int aPort, int aSocket) => new DriverInstance(aPort, aSocket, this);

        public void InitDriverClass()
        {
        }

        public void DoneDriverClass()
        {
        }

        public void ReceiveNetString(String aStr, int aId)
        {
        }

        public bool RemoteControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource, string AParamValue)
        {
            return _client.ControlDevice(aDevice, aDevType, aActionCode, aUserName, aAsource, AParamValue);
        }

        public void DrvWindows(int AAction)
        {
            try
            {
                // A positive action shows the windows, while zero or negative hides them; errors
                // go to the debug output.
                _client.ShowWindows(AAction > 0);
            }
            catch (Exception ex)
            {
                Utils.SendDebugMessage(ex.Message + ex.StackTrace, NDebugColor.DarkGoldenrod);
            }
        }

        public IBNetDriver CreateClient(int aPort, int aSocket)
        {
            // Each call replaces the stored client; LoadConfig catches its own errors, so the
            // client is returned even if loading failed.
            _client = new DriverClient(aPort, aSocket, this);
            _client.LoadConfig();
            return _client;
        }

        public void DestroyClient(int aPort, int aSocket)
        {
        }

        public void UpdateLicenseObject(int AObjectID, bool aFlag)
        {
        }

        public string GetNetActionListName(int aPort, int aSocket) => DriverConst.ActionListName;

        public void OnDBConnectionLost()
        {
        }

        public void OnDBConnectionRestore()
        {
        }

        public void OnDrvServerConnectionLost(int aPort, int aSocket)
        {
        }

        public void OnDrvServerConnectionRestore(int aPort, int aSocket)
        {
        }

        public string GetHelpFileName() => throw new NotImplementedException();

        public bool GetIsSingleDriverMenu() => true;

        public int GetDeviceNoForMenu() => _client.Port;

        public void ReloadConfig(int aDeviceNo)
        {
            if (_client == null)
                return;
            _client.ReloadConfig();
        }

        public void OnUpdateDrvList(ushort aDrvOperation, bool aNoReload)
        {
        }

        public object Core
        {
            get => _core;
            set => _core = (IBCore) value;
        }

        public int DRIVERID
        {
            get => DriverConst.DriverId;
            // The setter ignores its value; the id always comes from DriverConst.
            set { }
        }
    }
}
