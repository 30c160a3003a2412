// Example of the configuration library (004): the tree of the configuration window without its WPF view.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SecurOsGuiHost.Config.Models;
using SecurOsGuiHost.Config.ViewModels;
using SecurOsModels.ConfigModels;

namespace ConfigExample
{
    public static class Program
    {
        public static void Main()
        {
            // The info tree holds a driver with Sdn 1, one server with Sdn 2 and two cameras with
            // Sdn 3 and 4 on inputs 1 and 2; the factory builds the model tree from it.
            var driverInfo = new DriverInfoModel
            {
                Name = "SecurOS", Sdn = 1, IsActive = true, Settings = new DriverSettings(),
                Nested = new List<RegistratorInfoModel>
                {
                    new RegistratorInfoModel
                    {
                        Name = "Видеорегистратор 1", Sdn = 2, DevType = 26, IsActive = true, HostName = "127.0.0.1", Port = 8888,
                        Nested = new List<CameraInfoModel>
                        {
                            new CameraInfoModel { Name = "Камера 1", Sdn = 3, DevType = 1, Input = 1, IsActive = true },
                            new CameraInfoModel { Name = "Камера 2", Sdn = 4, DevType = 1, Input = 2, IsActive = true }
                        }
                    }
                }
            };

            // The GUI process hands in its IClientProxySdk; building and editing the tree needs none.
            var driver = (DriverModel)DeviceModelFactory.Create(driverInfo, null);
            // First throws InvalidOperationException if the driver has no DvrModel among its
            // nested devices.
            var server = driver.NestedDeviceList.OfType<DvrModel>().First();
            // AddNestedDevice returns the new device as its base type, so the cast throws if it is
            // not a DvrModel.
            var newServer = (DvrModel)driver.AddNestedDevice(InternalDevType.Registrator);
            var newCamera = (CameraModel)server.AddNestedDevice(InternalDevType.Camera);
            Console.WriteLine($"Добавлен сервер \"{newServer.Name}\" {newServer.Host}:{newServer.Port}");
            Console.WriteLine($"Добавлена камера \"{newCamera.Name}\", вход {newCamera.Input}, лицензия аналитики: {newCamera.AnalyticLicense != null}");

            // The indexes take the second child of the driver's first nested view model, and the
            // cast throws if that node is no CameraViewModel.
            var tree = DeviceViewModel.Create(driver, null, new ConfigViewModel());
            var camera = (CameraViewModel)tree.NestedDeviceList[0].NestedDeviceList[1];
            // Input is a string on the view model, so a value is validated there; GetErrors then
            // yields whatever errors it reports for that property.
            camera.Input = "1";
            foreach (var error in camera.GetErrors(nameof(CameraViewModel.Input)))
                Console.WriteLine($"{camera.Name}: {error}");

            // DeviceInfoFactory turns the edited model tree back into info objects, so the added
            // server and camera are written with the rest.
            Console.WriteLine(JsonConvert.SerializeObject(DeviceInfoFactory.Create(driver), Formatting.Indented));
        }
    }
}
