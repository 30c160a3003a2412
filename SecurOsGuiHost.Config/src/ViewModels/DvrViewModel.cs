using System.Collections.ObjectModel;
using System.Linq;
using SecurOsGuiHost.Config.Models;
using SecurOsModels;

namespace SecurOsGuiHost.Config.ViewModels
{
    /// <summary>
    /// Видеосервер в окне конфигурации; его камеры - в NestedDeviceList
    /// </summary>
    public class DvrViewModel : DeviceViewModel
    {
        public DvrViewModel(DeviceModel deviceModel, DeviceViewModel parent, ConfigViewModel root) : base(deviceModel, parent, root)
        {
        }

        /// <summary>
        /// Камеры сервера, ещё не добавленные в конфигурацию
        /// </summary>
        public ObservableCollection<GuiCamInfo> AvailableCamsList { get; } = new ObservableCollection<GuiCamInfo>();

        /// <summary>
        /// Gives a removed camera back to the list of cameras still to add.
        /// </summary>
        public void UpdateAvailableCamsList(CameraViewModel camera)
        {
            var input = camera.Model.Input;
            if (AvailableCamsList.Any(x => x.Input == input))
                return;

            AvailableCamsList.Add(new GuiCamInfo { Input = input, Name = camera.Name });
        }
    }
}
