using System;
using System.IO;
using System.Linq;
using Fors.Bastion.Com;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SecurOs.Tests
{
    /// <summary>
    /// Starts the driver on the stand-in core the way its host program does, on a copy of the sample device file.
    /// </summary>
    public sealed class DriverTestHost : IDisposable
    {
        public InMemoryCore Core { get; }
        public DriverClass DriverClass { get; }
        public IBCustomDevice Instance { get; private set; }
        public IBNetDriver Client { get; private set; }
        public string DeviceFilePath { get; }

        public DriverTestHost(bool driverHost, Action<DeviceFile> edit = null)
        {
            DeviceFilePath = Path.Combine(Path.GetTempPath(), "securos-devices-" + Guid.NewGuid().ToString("N") + ".json");
            var file = JsonConvert.DeserializeObject<DeviceFile>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.json")));
            edit?.Invoke(file);
            File.WriteAllText(DeviceFilePath, JsonConvert.SerializeObject(file));
            Core = new InMemoryCore(DeviceFilePath, driverHost) { Output = TextWriter.Null };
            DriverClass = new DriverClass { Core = Core };
        }

        public DriverTestHost StartHost()
        {
            Instance = (IBCustomDevice)DriverClass.CreateInst(1, 0);
            Instance.Restore();
            return this;
        }

        public DriverTestHost StartWorkstation()
        {
            Client = DriverClass.CreateClient(1, 0);
            return this;
        }

        public static DeviceRecord Find(DeviceFile file, int sdn) =>
            file.Devices.SelectMany(Flatten).First(x => x.Sdn == sdn);

        public static System.Collections.Generic.IEnumerable<DeviceRecord> Flatten(DeviceRecord record) =>
            new[] { record }.Concat(record.Children.SelectMany(Flatten));

        public void Dispose()
        {
            if (Instance != null)
            {
                Instance.Wait();
                Instance.DestroyDone();
            }
            Client?.DestroyDone();
            File.Delete(DeviceFilePath);
        }
    }
}
