/*
 * Registers the driver's devices with the host license manager and answers license queries for
 * servers, cameras and analytics. Relicense first unregisters every list it created before. It
 * then walks the device tree, groups licensable devices by license id, and registers one module
 * list per id whose entries are the devices' SDNs. The resulting pairs are kept under a lock, so
 * GetLicenseIdByListId can map a host list id back to its license id. Dispose drops that state and
 * the core, after which Relicense returns at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SecurOs.Models;
using ESProm.Bastion.IKDv2;
using ESProm.Bastion.IKDv2.Devices;
using Fors.Bastion.Com;

namespace SecurOs
{
    internal class LicenseManager
    {
        private IBCore2 _core;
        /// <summary>
        /// Holds one entry per license id registered by the last Relicense; every access locks on
        /// this list.
        /// </summary>
        private readonly List<LicensePair> _licensePairList = new List<LicensePair>();

        internal LicenseManager(IBCore2 core, uint port)
        {
            _core = core;
            Port = port;
        }

        public uint Port { get; }

        /// <summary>
        /// Clears the pairs without unregistering them from the host.
        /// </summary>
        public void Dispose()
        {
            lock (_licensePairList)
            {
                _licensePairList.Clear();
            }

            _core = null;
        }

        public void Relicense(IEnumerable<DeviceModel> devices)
        {
            try
            {
                if (_core == null)
                    return;
                //взводим лицензии под объекты
                //существующие списки лицензий будут перезатерты новыми
                lock (_licensePairList)
                {
                    // Earlier registrations are removed from the host before new ones are made, so
                    // running Relicense twice leaves a single set of lists.
                    if (_licensePairList.Count > 0)
                    {
                        foreach (var licensePair in _licensePairList)
                        {
                            _core.LicenseManager?.UnRegisterModule(licensePair.ListId);
                            _core.LicenseManager?.ClearEntitiesList(licensePair.ListId);
                            licensePair.Dispose();
                        }

                        _licensePairList.Clear();
                    }
                }

                // Example: two cameras with license id 5 and one device with id 7 give {5: [both
                // cameras], 7: [that device]}, so two modules are registered.
                var licenseMap = GetLicenseMap(devices);
                foreach (var licenseId in licenseMap.Keys)
                {
                    var listid = _core.LicenseManager.RegisterModule(licenseId, Port);
                    var licenseListPair = new LicensePair(listid, licenseMap[licenseId], licenseId);
                    // Each device is added by its SDN, cast to uint.
                    licenseListPair.Devices?.ForEach(x => _core.LicenseManager.AddEntitiyToList(listid, (uint) x.SDN));
                    _core.LicenseManager.GetLicense(licenseListPair.ListId);
                    // A pair is stored only after the host calls for it succeed; an exception
                    // stops the loop and is swallowed, leaving the ids already processed
                    // registered.
                    lock (_licensePairList)
                    {
                        _licensePairList.Add(licenseListPair);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private Dictionary<uint, List<DeviceModel>> GetLicenseMap(IEnumerable<DeviceModel> devices)
        {
            var licenseMap = new Dictionary<uint, List<DeviceModel>>();
            RecursiveInitLicenseMap(licenseMap, devices);
            return licenseMap;
        }

        /// <summary>
        /// True means skip: the parent is an inactive registrator, or a camera with both analytics
        /// and token recognition turned off.
        /// </summary>
        private static bool FilterInitLicense(DeviceModel device)
        {
            if (device.Parent is RegistratorModel && !device.Parent.IsActive)
                return true;

            if (device.Parent is CameraModel && !((CameraModel) device.Parent).AnalyticEnabled &&
                !((CameraModel) device.Parent).TokenRecognitionEnabled)
                return true;
            return false;
        }

        private void RecursiveInitLicenseMap(IDictionary<uint, List<DeviceModel>> licenseMap,
            IEnumerable<DeviceModel> devicesList)
        {
            if (devicesList == null)
                return;

            foreach (var device in devicesList.Where(x => x != null))
            {
                // A filtered device is skipped together with its whole nested subtree, because the
                // recursion below is never reached for it.
                if (FilterInitLicense(device))
                    continue;
                // Devices with license id 0 are not mapped, but their nested devices are still
                // visited.
                if (device.GetLicenseId() > 0)
                    AddValueToMap(licenseMap, device);
                RecursiveInitLicenseMap(licenseMap, device.NestedDeviceList);
            }
        }

        private void AddValueToMap(IDictionary<uint, List<DeviceModel>> licenseMap, DeviceModel value)
        {
            if (value == null)
                return;

            List<DeviceModel> devicesList = null;
            var licenseId = value.GetLicenseId();
            // Appends to the existing list for this id, or otherwise starts a one-element list.
            if (licenseMap.TryGetValue(licenseId, out devicesList))
            {
                devicesList.Add(value);
                return;
            }

            licenseMap.Add(licenseId, new List<DeviceModel>() {value});
        }

        public bool CheckServerLicense(int sdn)
        {
            var server = _core.DeviceManager.GetSubDeviceBySdn(sdn);
            // Returns false for an unknown SDN, an inactive server, or children that are not an
            // IBUnknownList.
            if (server == null || !server.IsActive || !(server.Childs is IBUnknownList list))
                return false;
            // Returns true as soon as any child reports IsLicensing.
            for (int i = 0; i < list.Count; i++)
            {
                var mr = list[i] as IBSubDevice;
                if (mr.IsLicensing)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The device must exist, report a server connection through IBSubDeviceExtendedState, and
        /// be licensing.
        /// </summary>
        public bool CheckDeviceLicense(int sdn) => _core
            .DeviceManager.GetSubDeviceBySdn(sdn) is var camera && camera != null &&
            (camera as IBSubDeviceExtendedState).IsServerConnected && camera.IsLicensing;

        public bool CheckAnalyticLicense(IBSubDevice device)
        {
            // Only the first internal child decides, through its IsLicensing; the result is false
            // for a null device or an empty child list.
            if (device == null || ((IBSubDevice2) device).InternalChildrenList?.Count < 1)
                return false;
            return (((IBSubDevice2) device).InternalChildrenList[0] as IBSubDevice)?.IsLicensing ?? false;
        }
        
        public uint GetLicenseIdByListId(uint listId)
        {
            lock (_licensePairList)
            {
                // Returns 0 when no pair has the given list id.
                return _licensePairList?.FirstOrDefault(x => x.ListId == listId)?.LicenseId ?? 0;
            }
        }

        private class LicensePair
        {
            /// <summary>
            /// The list id returned by RegisterModule; Dispose sets it to 0.
            /// </summary>
            internal uint ListId { get; private set; }

            internal uint LicenseId { get; private set; }

            internal List<DeviceModel> Devices { get; private set; }

            internal LicensePair(uint listId, List<DeviceModel> devices, uint licenseId)
            {
                ListId = listId;
                Devices = devices;
                LicenseId = licenseId;
            }

            /// <summary>
            /// Clears the device list it holds, which is the same list object the license map
            /// built, and zeroes the list id.
            /// </summary>
            internal void Dispose()
            {
                if (Devices != null)
                {
                    Devices.Clear();
                    Devices = null;
                }

                ListId = 0;
            }
        }
    }
}
