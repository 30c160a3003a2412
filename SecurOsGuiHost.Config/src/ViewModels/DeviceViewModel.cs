/*
 * Mirrors one DeviceModel and its subtree for the configuration window. Create picks the view
 * model class for the model and calls Initialize, which builds every child through Create, so one
 * call builds the whole subtree. Property setters write through to the model and raise a change
 * notification only when the value differs. Adding and removing devices is refused while the root
 * is in read-only mode.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SecurOsGuiHost.Config.Models;

namespace SecurOsGuiHost.Config.ViewModels
{
    /// <summary>
    /// Устройство дерева конфигурации в окне конфигурации
    /// </summary>
    public class DeviceViewModel : BaseViewModelWithValidation
    {
        /// <summary>
        /// Does not build children; Create must be used, or Initialize called, to fill
        /// NestedDeviceList.
        /// </summary>
        public DeviceViewModel(DeviceModel deviceModel, DeviceViewModel parent, ConfigViewModel root)
        {
            DeviceModel = deviceModel;
            Parent = parent;
            Root = root;
        }

        /// <summary>
        /// Builds the view model of a device and, through Initialize, of its whole subtree.
        /// </summary>
        public static DeviceViewModel Create(DeviceModel deviceModel, DeviceViewModel parent, ConfigViewModel root)
        {
            DeviceViewModel viewModel;
            // Only CameraModel and DvrModel get their own classes; every other model gets this
            // base class.
            if (deviceModel is CameraModel)
                viewModel = new CameraViewModel(deviceModel, parent, root);
            else if (deviceModel is DvrModel)
                viewModel = new DvrViewModel(deviceModel, parent, root);
            else
                viewModel = new DeviceViewModel(deviceModel, parent, root);
            // Runs after construction, so an overriding Initialize sees a fully constructed
            // subclass.
            viewModel.Initialize();
            return viewModel;
        }

        public DeviceModel DeviceModel { get; }

        public DeviceViewModel Parent { get; }

        public ConfigViewModel Root { get; }

        public ObservableCollection<DeviceViewModel> NestedDeviceList { get; } = new ObservableCollection<DeviceViewModel>();

        public string Name
        {
            get => DeviceModel.Name;
            set
            {
                // Ordinal comparison, so a change of case alone still counts as a change.
                if (string.Equals(DeviceModel.Name, value))
                    return;

                DeviceModel.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsActive
        {
            get => DeviceModel.IsActive;
            set
            {
                if (DeviceModel.IsActive == value)
                    return;

                DeviceModel.IsActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public virtual bool NeedViewLicense => false;

        /// <summary>
        /// The setter ignores values, so the base class always reports the analytics as licensed.
        /// </summary>
        public virtual bool IsAvalyticLicensed
        {
            get => true;
            set { }
        }

        public virtual bool IsDeviceLicensed
        {
            get => DeviceModel.IsDeviceLicensed;
            set
            {
                if (DeviceModel.IsDeviceLicensed == value)
                    return;

                DeviceModel.IsDeviceLicensed = value;
                OnPropertyChanged(nameof(IsDeviceLicensed));
            }
        }

        public virtual void Initialize()
        {
            // Clearing first stops a repeated Initialize from adding every child twice.
            NestedDeviceList.Clear();
            foreach (var nested in DeviceModel.NestedDeviceList)
            {
                NestedDeviceList.Add(Create(nested, this, Root));
            }
        }

        /// <summary>
        /// Without a root there is no read-only mode, so adding is allowed.
        /// </summary>
        protected virtual bool CanAddNestedDevice() => Root == null || !Root.EditableBlockMode;

        /// <summary>
        /// A device without a parent is the tree's root and cannot be removed.
        /// </summary>
        protected virtual bool CanRemoveDevice() => Parent != null && (Root == null || !Root.EditableBlockMode);

        /// <summary>
        /// Removes the device from its parent's model and view.
        /// </summary>
        protected virtual bool RemoveDevice()
        {
            if (!CanRemoveDevice())
                return false;

            // The model is updated first; the return value reports only whether the view entry was
            // found.
            Parent.DeviceModel.RemoveNestedDevice(DeviceModel);
            return Parent.NestedDeviceList.Remove(this);
        }

        /// <summary>
        /// The base class never treats a change as emptying a field.
        /// </summary>
        public virtual bool CheckEmptyPropertyChanged(PropertyChangedEventArgs args) => false;

        public override void ValidateAll()
        {
            ValidateProperty(nameof(Name));
        }

        protected override void ValidateProperty(string propertyName)
        {
            // Old errors for the property are dropped on every check, so a fixed field clears.
            ClearValidationErrors(propertyName);
            if (propertyName == nameof(Name) && string.IsNullOrEmpty(Name))
            {
                AddValidationError(propertyName, "Значение поля не должно быть пустым");
                // ErrorsChanged is raised here only when an error was added.
                RaiseErrorsChanged(propertyName);
            }
        }
    }
}
