/*
 * Remembers camera windows per server host and camera input and persists them as one indented JSON
 * file. Add, Remove and RemoveAll change the map under a lock and then rewrite the whole file.
 * Load replaces the whole map from that file. GetItems returns a copy for one host. Load and Save
 * log their errors and never throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SecurOs.Common
{
    /// <summary>
    /// Запомненное окно камеры
    /// </summary>
    public class StoredWindow
    {
        public int CameraIndex { get; set; }
        public StoredWindowType Type { get; set; }
        public DateTime Time { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// Запомненные окна по адресу сервера и входу камеры; хранятся в файле в AppDataDir
    /// </summary>
    public class WindowsList
    {
        /// <summary>
        /// Computed once per process from DriverConst.AppDataDir.
        /// </summary>
        private static readonly string FilePath = Path.Combine(DriverConst.AppDataDir, "StoredWindows.json");

        private readonly object _lockObj = new object();
        /// <summary>
        /// Host keys compare case-insensitively, so "HOST" and "host" share one entry.
        /// </summary>
        private Dictionary<string, Dictionary<int, List<StoredWindow>>> _windows =
            new Dictionary<string, Dictionary<int, List<StoredWindow>>>(StringComparer.OrdinalIgnoreCase);

        public void Add(string host, int input, StoredWindow window)
        {
            lock (_lockObj)
            {
                // Host and input entries are created on demand and are never removed, even when
                // their lists become empty.
                if (!_windows.TryGetValue(host, out var cams))
                    _windows[host] = cams = new Dictionary<int, List<StoredWindow>>();
                if (!cams.TryGetValue(input, out var list))
                    cams[input] = list = new List<StoredWindow>();
                // One window of each type per camera: the newest replaces the older one.
                list.RemoveAll(x => x.Type == window.Type);
                list.Add(window);
            }
            // Save takes the same lock itself, so it runs only after the change has been released.
            Save();
        }

        public void Remove(string host, int input, StoredWindowType type)
        {
            lock (_lockObj)
            {
                if (_windows.TryGetValue(host, out var cams) && cams.TryGetValue(input, out var list))
                    list.RemoveAll(x => x.Type == type);
            }
            // The file is rewritten even when nothing matched.
            Save();
        }

        public void RemoveAll()
        {
            lock (_lockObj)
            {
                _windows.Clear();
            }
            Save();
        }

        public List<StoredWindow> GetItems(string host)
        {
            lock (_lockObj)
            {
                // Flattens every input of the host into a new list; changing that list does not
                // change the stored map.
                return _windows.TryGetValue(host, out var cams)
                    ? cams.Values.SelectMany(x => x).ToList()
                    : new List<StoredWindow>();
            }
        }

        public void Load()
        {
            try
            {
                // A missing file keeps the current map.
                if (!File.Exists(FilePath)) return;
                var loaded = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<int, List<StoredWindow>>>>(File.ReadAllText(FilePath));
                lock (_lockObj)
                {
                    // Deserialized keys lose the comparer, so the map is rebuilt with it. Hosts
                    // that differ only in case throw ArgumentException, and a file holding null
                    // throws ArgumentNullException; both are logged and leave the previous map in
                    // place.
                    _windows = new Dictionary<string, Dictionary<int, List<StoredWindow>>>(loaded, StringComparer.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace, LoggerMsgLevel.Release);
            }
        }

        public void Save()
        {
            try
            {
                string text;
                lock (_lockObj)
                {
                    // Only the serialization holds the lock; disk writes happen outside it.
                    text = JsonConvert.SerializeObject(_windows, Formatting.Indented);
                }
                // Creates the folder if it is missing and does nothing if it exists.
                Directory.CreateDirectory(DriverConst.AppDataDir);
                File.WriteAllText(FilePath, text);
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace, LoggerMsgLevel.Release);
            }
        }
    }
}
