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
        public string ClientLog { get; } = Path.GetTempFileName();
        public string ClientInput { get; } = Path.GetTempFileName();

        public DriverTestHost(bool driverHost, Action<DeviceFile> edit = null)
        {
            DeviceFilePath = Path.Combine(Path.GetTempPath(), "securos-devices-" + Guid.NewGuid().ToString("N") + ".json");
            var file = JsonConvert.DeserializeObject<DeviceFile>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.json")));
            edit?.Invoke(file);
            File.WriteAllText(DeviceFilePath, JsonConvert.SerializeObject(file));
            Core = new InMemoryCore(DeviceFilePath, driverHost) { Output = TextWriter.Null };
            // The video client stand-in that a workstation driver starts reports to and reads from these files.
            Environment.SetEnvironmentVariable("UNIVERSAL_CLIENT_LOG", ClientLog);
            Environment.SetEnvironmentVariable("UNIVERSAL_CLIENT_INPUT", ClientInput);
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

        /// <summary>The video client process that the workstation driver started, or null when it has ended.</summary>
        public System.Diagnostics.Process ClientProcess()
        {
            var serving = VideoServerProcess.Until(() => File.ReadAllLines(ClientLog).FirstOrDefault(x => x.StartsWith("serving")), 15000);
            try
            {
                return System.Diagnostics.Process.GetProcessById(int.Parse(serving.Split(' ').Last()));
            }
            catch (ArgumentException)
            {
                return null;
            }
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
            // A client that the workstation driver started and never reached before it stopped keeps serving its pipe.
            if (!Core.DriverHost)
            {
                var client = ClientProcess();
                if (client != null && !client.WaitForExit(5000)) client.Kill();
            }
            File.Delete(DeviceFilePath);
            File.Delete(ClientLog);
            File.Delete(ClientInput);
        }
    }
}
