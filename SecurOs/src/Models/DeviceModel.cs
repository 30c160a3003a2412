/*
 * Base for the models that wrap devices of the core device tree. Constructing a model recursively
 * wraps the core device's children through Create, so building the root builds the whole tree.
 * AddNestedDevice and RemoveNestedDevice change the model list and the core device's children
 * together. Subclasses supply the child type code and the preparation hooks, and keep their
 * options in the core device's parameter store.
 */
using ESProm.Bastion.IKDv2;
using ESProm.Bastion.IKDv2.Devices;
using Fors.Bastion.Com;
using SecurOsModels;
using SecurOsModels.ConfigModels;
using System;
using System.Collections.Generic;

namespace SecurOs.Models
{
    public abstract class DeviceModel
    {
        /// <summary>
        /// Stays null while the device has no children; NestedDeviceList and HasNestedDevice both
        /// allow for that.
        /// </summary>
        private List<DeviceModel> _nestedDeviceList;
        private IBCore2 _core;

        protected abstract int GetTypeForNestedDevice();

        /// <summary>
        /// Device types: driver, server (recorder), camera, Virtual1 (licence). Any other type gives
        /// null, which the parent leaves out of its list.
        /// </summary>
        public static DeviceModel Create(IBSubDevice coreDevice, DeviceModel parent, IBCore2 core)
        {
            switch (coreDevice.DevType)
            {
                case DevTypeCode.Driver:
                    return new DriverModel(coreDevice, parent, core);
                case DevTypeCode.Server:
                    return new RegistratorModel(coreDevice, parent, core);
                case DevTypeCode.Camera:
                    return new CameraModel(coreDevice, parent, core);
                case DevTypeCode.Virtual1:
                    return new LicenseModel(coreDevice, parent, core);                
                default:
                    return null;
            }
        }

        protected IBSpecificParams SpecificParams => (IBSpecificParams)CoreDevice?.SpecificParams;

        protected DeviceModel(IBSubDevice coreDevice, DeviceModel parent, IBCore2 core)
        {
            Parent = parent;
            _core = core;
            CoreDevice = coreDevice;
            // The core device must implement IBSubDevice2, or this cast throws. This runs before
            // any subclass constructor body, so the children are wrapped before the parent's own
            // InternalType is written.
            var nestedDeviceList = ((IBSubDevice2)coreDevice).InternalChildrenList;
            if (nestedDeviceList.Count == 0)
                return;
            _nestedDeviceList = new List<DeviceModel>();
            for (var i = 0; i < nestedDeviceList.Count; i++)
            {
                var nestedDevice = Create((IBSubDevice)nestedDeviceList[i], this, _core);
                if (nestedDevice != null)
                    _nestedDeviceList.Add(nestedDevice);
            }
        }

        protected virtual void Initialize() { }

        public IBSubDevice CoreDevice { get; }

        public int SDN => CoreDevice.SDN;

        public DeviceModel Parent { get; }

        public string Name
        {
            get { return CoreDevice?.Name; }
            set
            {
                var name = value;
                // Truncates to MaxNameLength, so a 300-character name keeps its first 255
                // characters. A null value fails the comparison and is passed on as is.
                if (value?.Length > MaxNameLength)
                    name = value.Substring(0, MaxNameLength);
                CoreDevice.Name = name;
            }
        }

        public bool IsActive
        {
            get => CoreDevice.IsActive;
            set => CoreDevice.IsActive = value;
        }

        public bool IsSelected { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// When there are no children, this returns a new empty list each time, so items added to
        /// it are not kept; AddNestedDevice stores children.
        /// </summary>
        public List<DeviceModel> NestedDeviceList => _nestedDeviceList ?? new List<DeviceModel>();

        public void RemoveNestedDevice(DeviceModel device)
        {
            if (_nestedDeviceList.Remove(device))
                CoreDevice.RemoveChild(device.CoreDevice);
        }

        public DeviceModel AddNestedDevice(DeviceInfoModel model)
        {
            // Order matters: the core child is created with the subclass's type code, prepared,
            // and then wrapped by Create. The new model's constructor writes its own InternalType
            // after the one set during preparation. A type code that Create does not handle gives
            // a null model, which is still added to the list.
            var newCoreDevice = CoreDevice.AddChild(GetTypeForNestedDevice(), true);
            PrepareNewNestedCoreDevice(newCoreDevice, model);
            var newDeviceModel = Create(newCoreDevice, this, _core);
            PrepareNewNestedDeviceModel(newDeviceModel, model);
            (_nestedDeviceList ?? (_nestedDeviceList = new List<DeviceModel>())).Add(newDeviceModel);
            return newDeviceModel;
        }

        protected virtual void PrepareNewNestedCoreDevice(IBSubDevice device, DeviceInfoModel model)
        {
            device.SetInternalType(model.GetInternalType());
        }

        protected virtual void PrepareNewNestedDeviceModel(DeviceModel deviceModel, DeviceInfoModel model)
        {
        }

        public virtual void UpdateModel(DeviceInfoModel model)
        {
            IsActive = model.IsActive;
            Name = model.Name;
            IsExpanded = model.IsExpanded;
            IsSelected = model.IsSelected;
        }

        public virtual uint GetLicenseId() => 0;

        public bool HasNestedDevice => _nestedDeviceList != null && _nestedDeviceList.Count != 0;

        public InternalDevType InternalType
        {
            get => (InternalDevType) SpecificParams.ReadInt(nameof(InternalType), 0);
            set => SpecificParams.WriteInt(nameof(InternalType), (int) value);
        }

        /// <summary>
        /// Stores a new GUID on each call, so the stored value differs after every call.
        /// </summary>
        public void SetChangedFlag()
        {
            SpecificParams.WriteStr("ChangeFlag", Guid.NewGuid().ToString());
        }

        public bool Connected { get; set; } = true;

        public bool CheckDeviceLicense()
        {
            // Returns true when the core, its device manager or a sub-device with this SDN is
            // missing; otherwise the core's licensing flag decides. Once Dispose has cleared
            // _core, this always returns true.
            var subDevice = ((IBCore)_core)?.DeviceManager?.GetSubDeviceBySdn(SDN);
            if (subDevice == null) return true;
            return subDevice.IsLicensing;
        }

        public virtual void Dispose()
        {
            // Disposes the children first, then clears this model's core reference.
            NestedDeviceList?.ForEach(x => x.Dispose());
            _core = null;
        }

        private static readonly int MaxNameLength = 255;
    }

    internal static class IBSubDeviceEx
    {
        /// <summary>
        /// Writes under the same key as DeviceModel.InternalType, so the type can be set on a core
        /// device before any model wraps it.
        /// </summary>
        public static void SetInternalType(this IBSubDevice device, InternalDevType devType)
        {
            ((IBSpecificParams)device.SpecificParams).WriteInt(nameof(DeviceModel.InternalType), (int) devType);
        }
    }
}
