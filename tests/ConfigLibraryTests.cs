/*
 * Checks the configuration library on one fixed device tree. The tree is turned from info models
 * into models and back through DeviceModelFactory and DeviceInfoFactory. New servers and cameras
 * are added under it with their defaults and first free names. The camera view model then
 * validates fields typed as text. Each test builds a fresh tree from DriverInfo, so no test sees
 * another's edits.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SecurOsGuiHost.Config.Models;
using SecurOsGuiHost.Config.ViewModels;
using SecurOsModels.ConfigModels;
using Xunit;

namespace SecurOs.Tests
{
    public class ConfigLibraryTests
    {
        /// <summary>
        /// Sample tree: driver Sdn 1, server Sdn 2 with camera Sdn 3 (input 1, licence Sdn 5,
        /// DevType 37) and camera Sdn 4 (input 2), and an empty server Sdn 6. Server names 1 and 3
        /// and camera names 1 and 3 leave "2" free in each, and inputs 1 and 2 leave 3 as the first
        /// free input, which the adding tests rely on.
        /// </summary>
        private static DriverInfoModel DriverInfo() => new DriverInfoModel
        {
            Name = "SecurOS", Sdn = 1, IsActive = true, Settings = new DriverSettings { EnabledDebugMsg = true },
            Nested = new List<RegistratorInfoModel>
            {
                new RegistratorInfoModel
                {
                    Name = "Видеорегистратор 1", Sdn = 2, DevType = 26, IsActive = true, HostName = "10.0.0.5", Login = "u",
                    Password = "p", Port = 9000, HttpPort = 82, SocketPort = 9090, RtspPort = 555, IsExpanded = true,
                    Nested = new List<CameraInfoModel>
                    {
                        new CameraInfoModel
                        {
                            Name = "Камера 1", Sdn = 3, DevType = 1, Input = 1, IsActive = true, AnalyticEnabled = true, SaveEventImage = true,
                            CompressImageQuality = 70, ArchiveRecordTime = 20, PreArchiveRecordTime = 5, DepartureIsForbiddenDirection = true,
                            Nested = new List<LicenseInfoModel> { new LicenseInfoModel { Name = "Аналитика", Sdn = 5, DevType = 37, IsLicensed = true } }
                        },
                        new CameraInfoModel { Name = "Камера 3", Sdn = 4, DevType = 1, Input = 2, IsActive = true }
                    }
                },
                new RegistratorInfoModel { Name = "Видеорегистратор 3", Sdn = 6, DevType = 26, IsActive = true }
            }
        };

        [Fact]
        public void TreeTurnedBackKeepsEveryField()
        {
            var info = DriverInfo();
            // Comparing the JSON of both trees makes any field that either factory drops or
            // changes, at any depth, show up as a mismatch.
            var back = DeviceInfoFactory.Create(DeviceModelFactory.Create(info, null));
            Assert.Equal(JsonConvert.SerializeObject(info), JsonConvert.SerializeObject(back));
        }

        [Fact]
        public void NewServerGetsDefaultsAndFirstFreeName()
        {
            var driver = (DriverModel)DeviceModelFactory.Create(DriverInfo(), null);
            // Servers "Видеорегистратор 1" and "3" exist, so the lowest unused number, 2, is
            // expected in the new name.
            var server = (DvrModel)driver.AddNestedDevice(InternalDevType.Registrator);

            Assert.Equal("Видеорегистратор 2", server.Name);
            Assert.Equal(("127.0.0.1", 8888, 81, 8080, 554, "guest"), (server.Host, server.Port, server.HttpPort, server.SocketPort, server.RtspPort, server.Login));
            Assert.Equal(26, server.DevType);
        }

        [Fact]
        public void NewCameraGetsFirstFreeInputNameAndLicence()
        {
            var server = ((DriverModel)DeviceModelFactory.Create(DriverInfo(), null)).NestedDeviceList.OfType<DvrModel>().First();
            // The camera is added under server Sdn 2, whose cameras already hold inputs 1 and 2
            // and names "Камера 1" and "Камера 3".
            var camera = (CameraModel)server.AddNestedDevice(InternalDevType.Camera);

            Assert.Equal((3, "Камера 2", 1), (camera.Input, camera.Name, camera.DevType));
            Assert.Equal(37, camera.AnalyticLicense.DevType);
            // Saving the new camera must write its analytics licence as its only nested info
            // model.
            var saved = (CameraInfoModel)DeviceInfoFactory.Create(camera);
            Assert.Equal(InternalDevType.License, saved.Nested.Single().GetInternalType());
        }

        private static CameraViewModel FirstCamera()
        {
            // Index [0][0] is camera Sdn 3 (input 1) under server Sdn 2, so camera Sdn 4 on input
            // 2 is its sibling.
            var tree = DeviceViewModel.Create(DeviceModelFactory.Create(DriverInfo(), null), null, new ConfigViewModel());
            return (CameraViewModel)tree.NestedDeviceList[0].NestedDeviceList[0];
        }

        /// <summary>
        /// Each row sets one text property and expects exactly one message. Input "2" clashes with
        /// sibling camera Sdn 4. An empty ArchiveRecordTime reports emptiness, while an empty
        /// PreArchiveRecordTime reports the range.
        /// </summary>
        [Theory]
        [InlineData("Input", "2", "Видеовход уже использует Камера 3")]
        [InlineData("Input", "-1", "Значение поля должно быть в диапазоне от 0 до 999999999")]
        [InlineData("CompressImageQuality", "101", "Значение поля должно быть в диапазоне от 1 до 100")]
        [InlineData("CompressImageQuality", "0", "Значение поля должно быть в диапазоне от 1 до 100")]
        [InlineData("ArchiveRecordTime", "", "Значение поля не должно быть пустым")]
        [InlineData("ArchiveRecordTime", "601", "Значение поля должно быть в диапазоне от 1 до 600")]
        [InlineData("PreArchiveRecordTime", "61", "Значение поля должно быть в диапазоне от 0 до 60")]
        [InlineData("PreArchiveRecordTime", "", "Значение поля должно быть в диапазоне от 0 до 60")]
        public void CameraFieldValidation(string property, string value, string error)
        {
            var camera = FirstCamera();
            // Properties are set by name through reflection so one theory covers all four string
            // properties.
            typeof(CameraViewModel).GetProperty(property).SetValue(camera, value);
            Assert.Equal(new[] { error }, camera.GetErrors(property).Cast<string>());
        }

        [Fact]
        public void ValidCameraFieldsGiveNoError()
        {
            // Each value sits on a range edge (100, 600, 0), and input 7 is free, so none of them
            // may raise an error.
            var camera = FirstCamera();
            camera.Input = "7";
            camera.CompressImageQuality = "100";
            camera.ArchiveRecordTime = "600";
            camera.PreArchiveRecordTime = "0";
            Assert.False(camera.HasErrors);
            // A valid text input is also parsed into the underlying model's integer.
            Assert.Equal(7, camera.Model.Input);
        }
    }
}
