/*
 * Serializes a four-level device tree with Newtonsoft.Json and reads it back: driver, registrator,
 * camera and licence. Each level must come back through GetNested as its own concrete model class
 * and keep its settings, numbers and internal type. Cyrillic names are part of the tree, but only
 * the settings and numeric values are asserted.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SecurOsModels.ConfigModels;
using Xunit;

namespace SecurOs.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void ConfigurationKeepsTypesAndValuesThroughJson()
        {
            var config = new ConfigInfoModel
            {
                DriverInfoModels = new List<DriverInfoModel>
                {
                    new DriverInfoModel
                    {
                        Name = "Драйвер", Sdn = 1, Settings = new DriverSettings { EnabledDebugMsg = true },
                        Nested = new List<RegistratorInfoModel>
                        {
                            new RegistratorInfoModel
                            {
                                Name = "Сервер", Sdn = 2, DevType = 26, HostName = "127.0.0.1", Port = 8888, RtspPort = 554,
                                Nested = new List<CameraInfoModel>
                                {
                                    new CameraInfoModel
                                    {
                                        Name = "Камера 1", Sdn = 3, Input = 7, CompressImageQuality = 40, ArchiveRecordTime = 30,
                                        Nested = new List<LicenseInfoModel> { new LicenseInfoModel { Name = "Аналитика", Sdn = 4, DevType = 37 } }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // Both directions use default JsonConvert settings, so the concrete classes found
            // below come from the models themselves, not from type names written into the JSON.
            var back = JsonConvert.DeserializeObject<ConfigInfoModel>(JsonConvert.SerializeObject(config));

            var driver = back.DriverInfoModels.Single();
            Assert.True(driver.Settings.EnabledDebugMsg);
            // GetNested must yield the registrator built above, and Single also asserts that there
            // is exactly one.
            var server = Assert.IsType<RegistratorInfoModel>(driver.GetNested().Single());
            Assert.Equal(InternalDevType.Registrator, server.GetInternalType());
            Assert.Equal(InternalDevType.Dvr, server.GetInternalType());
            // Host, API port and RTSP port are compared together as one tuple.
            Assert.Equal(("127.0.0.1", 8888, 554), (server.HostName, server.Port, server.RtspPort));
            var camera = Assert.IsType<CameraInfoModel>(server.GetNested().Single());
            // The camera keeps its input 7, image quality 40 and record time 30 through the round
            // trip.
            Assert.Equal((7, 40, 30), (camera.Input, camera.CompressImageQuality, camera.ArchiveRecordTime));
            var licence = Assert.IsType<LicenseInfoModel>(camera.GetNested().Single());
            // The licence keeps its Sdn 4 and DevType 37 and reports InternalDevType.License.
            Assert.Equal((4, 37, InternalDevType.License), (licence.Sdn, licence.DevType, licence.GetInternalType()));
        }
    }
}
