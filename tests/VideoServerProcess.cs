using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Fors.Bastion.Com;
using Newtonsoft.Json;

namespace SecurOs.Tests
{
    /// <summary>
    /// Runs the video server stand-in on free local ports and collects what it prints.
    /// </summary>
    public sealed class VideoServerProcess : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();
        private readonly string _dataPath;

        /// <summary>
        /// Each port is picked once per instance. It is written to the data file and, through
        /// Configure, to the device record.
        /// </summary>
        public int ApiPort { get; } = FreePort();
        public int SocketPort { get; } = FreePort();
        public int HttpPort { get; } = FreePort();

        public VideoServerProcess()
        {
            // The trailing separator is trimmed so that DirectoryInfo names the output folder
            // itself. The parent folder's name is then taken as the build configuration.
            var baseDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var configuration = baseDir.Parent.Name;
            var serverDir = Path.Combine(baseDir.Parent.Parent.Parent.Parent.FullName, "stubs", "VideoServer", "bin", configuration, "net10.0");
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            // A new Guid per instance keeps the data files of servers in different tests apart.
            _dataPath = Path.Combine(Path.GetTempPath(), "securos-server-" + Guid.NewGuid().ToString("N") + ".json");
            // Camera 1 gets a telemetry id and one archive interval, today from 00:10 to 00:20;
            // camera 2 has neither.
            File.WriteAllText(_dataPath, JsonConvert.SerializeObject(new
            {
                ApiPort, SocketPort, HttpPort,
                Users = new Dictionary<string, string> { ["admin"] = "admin" },
                Cameras = new object[]
                {
                    new { Id = 1, Name = "Камера 1", State = "ARMED", Enabled = true, TelemetryId = "1" },
                    new { Id = 2, Name = "Камера 2", State = "DETACHED", Enabled = true }
                },
                Intervals = new Dictionary<string, object[]> { ["1"] = new object[] { new { From = today + " 00:10:00", To = today + " 00:20:00" } } },
                Macros = new[] { 1, 2, 3 }
            }));
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(serverDir, "VideoServer.dll")}\" \"{_dataPath}\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            // Output lines arrive on another thread, so every access to _lines locks it, and the
            // null raised at end of output is skipped.
            _process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
            _process.BeginOutputReadLine();
            // The constructor blocks until the server prints listening, or throws TimeoutException
            // after 30 s.
            WaitFor("listening");
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused loopback port, which is read back
            // and released.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Points a server of the device file at this stand-in.</summary>
        public void Configure(DeviceRecord server, string password = "admin")
        {
            server.Active = true;
            server.Params["Host"] = "127.0.0.1";
            server.Params["Port"] = ApiPort.ToString();
            server.Params["SocketPort"] = SocketPort.ToString();
            server.Params["HttpPort"] = HttpPort.ToString();
            // The login and the default password match the single admin user in the data file, so
            // any other password fails to log in.
            server.Params["Login"] = "admin";
            server.Params["Password"] = password;
        }

        public void Type(string line) => _process.StandardInput.WriteLine(line);

        /// <summary>
        /// Returns the first captured line that contains the text, waiting up to the timeout for
        /// it.
        /// </summary>
        public string WaitFor(string text, int timeoutMs = 30000) => Until(() => { lock (_lines) return _lines.FirstOrDefault(x => x.Contains(text)); }, timeoutMs);

        public int Count(string text)
        {
            lock (_lines) return _lines.Count(x => x.Contains(text));
        }

        /// <summary>
        /// Calls the probe every 100 ms until it returns non-null or the timeout passes, then
        /// throws TimeoutException. Any non-null value counts, so callers return an empty string
        /// for a condition that holds.
        /// </summary>
        public static T Until<T>(Func<T> probe, int timeoutMs = 30000) where T : class
        {
            var watch = Stopwatch.StartNew();
            T result;
            while ((result = probe()) == null && watch.ElapsedMilliseconds < timeoutMs)
                Thread.Sleep(100);
            if (result == null) throw new TimeoutException("not seen in time");
            return result;
        }

        public void Stop()
        {
            // Kills the process only while it still runs, then waits. This lets Dispose stop again
            // after a test has already stopped the server.
            if (!_process.HasExited) _process.Kill();
            _process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
            // The data file is deleted only after the process has exited.
            File.Delete(_dataPath);
        }
    }
}
