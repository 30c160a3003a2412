/*
 * Abstract base for a tree of device models that the configuration GUI edits. The constructor
 * copies identity and display flags from a DeviceInfoModel, and child models live in a protected
 * list that subclasses fill from their own info. AddNestedDevice builds a child info from the
 * subclass's type code when none is given. It turns the info into a model through
 * DeviceModelFactory with the same SDK and lets the subclass adjust it through
 * PrepareNewNestedDeviceModel before appending it.
 */
using SecurOsModels;
using SecurOsModels.ConfigModels;
using System.Collections.Generic;
using System.Linq;


namespace SecurOsGuiHost.Config.Models
{
    public abstract class DeviceModel
    {
        //--------------------------------------------------Fields----------------------------------------------------------------

        protected List<DeviceModel> _nestedDeviceList;

        public IClientProxySdk Sdk { get; }


        /// <summary>
        /// Not taken from the info object, so every model starts as connected until something sets
        /// this.
        /// </summary>
        public bool Connected { get; set; } = true;
        public bool IsDeviceLicensed { get; set; } = true;
        //------------------------------------------------------------------------------------------------------------------------
        #region Constructor
        protected DeviceModel(DeviceInfoModel info, IClientProxySdk sdk)
        {
            Sdk = sdk;
            DevType = info.DevType;
            Sdn = info.Sdn;
            Name = info.Name;
            IsActive = info.IsActive;
            IsDeviceLicensed = info.IsLicensed;
            IsSelected = info.IsSelected;
            IsExpanded = info.IsExpanded;
            _nestedDeviceList = new List<DeviceModel>();
        }

        /// <summary>
        /// Empty hook; nothing in this class calls it.
        /// </summary>
        protected virtual void Initialize()
        {

        }
        #endregion

        #region Properties


        public int Sdn { get; set; }





        public string Name { get; set; }

        //--------------------------------------------------------------------------------

        public IEnumerable<DeviceModel> NestedDeviceList { get => _nestedDeviceList ?? Enumerable.Empty<DeviceModel>(); }

        #endregion

        public abstract InternalDevType GetInternalDevType();

        /// <summary>
        /// The new child is passed to PrepareNewNestedDeviceModel before it is appended, so that
        /// hook sees only the existing siblings when it picks free names or inputs.
        /// </summary>
        public DeviceModel AddNestedDevice(InternalDevType nestedDevType, DeviceInfoModel nestedCoreDevice = null)
        {
            // Only when no info is supplied is the subclass asked for a type code; subclasses that
            // throw there can still add children from a ready info.
            if (nestedCoreDevice == null)
            {
                nestedCoreDevice = DeviceInfoFactory.Create(GetTypeCodeForNestedDevice(), nestedDevType);
            }

            var device = DeviceModelFactory.Create(nestedCoreDevice, Sdk);
            PrepareNewNestedDeviceModel(device);
            (_nestedDeviceList ?? (_nestedDeviceList = new List<DeviceModel>())).Add(device);
            return device;
        }

        protected abstract int GetTypeCodeForNestedDevice();

        /// <summary>
        /// Удаление вложенного устройства
        /// </summary>
        public void RemoveNestedDevice(DeviceModel device)
        {
            // DeviceModel does not override Equals, so the list matches by reference; an unknown
            // device is ignored without error.
            _nestedDeviceList.Remove(device);
        }

        protected virtual void PrepareNewNestedDeviceModel(DeviceModel deviceModel)
        {

        }

        /// <summary>
        /// Null-safe, since subclass constructors can reassign the list.
        /// </summary>
        public virtual bool HasNestedDevice { get => (_nestedDeviceList != null && _nestedDeviceList.Count != 0); }

        public bool IsActive { get; set; }

        public int DevType { get; set; }

        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }
    }
}
