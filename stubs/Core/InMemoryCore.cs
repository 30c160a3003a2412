// Stand-in for the security-system core: an in-memory core built from a JSON device file. It prints the
// messages the driver posts and the icon states it sets to stdout. Its licence manager refuses every licence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ESProm.Bastion.IKDv2;
using ESProm.Bastion.IKDv2.Devices;
using ESProm.Bastion.IKDv2.Sources;
using Newtonsoft.Json;

namespace Fors.Bastion.Com
{
    /// <summary>A device as the device file stores it.</summary>
    public class DeviceRecord
    {
        public int Sdn { get; set; }
        public int DevType { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; } = true;
        public int Address { get; set; }
        public bool Visible { get; set; } = true;
        public int Port { get; set; }
        public Dictionary<string, string> Params { get; set; } = new Dictionary<string, string>();
        public List<DeviceRecord> Children { get; set; } = new List<DeviceRecord>();
    }

    /// <summary>The device file: the driver devices, the message texts per device type and the car statuses.</summary>
    public class DeviceFile
    {
        public int DriverId { get; set; }
        public List<DeviceRecord> Devices { get; set; } = new List<DeviceRecord>();
        public Dictionary<int, Dictionary<int, string>> Messages { get; set; } = new Dictionary<int, Dictionary<int, string>>();
        public Dictionary<string, int> CarStatuses { get; set; } = new Dictionary<string, int>();
    }

    public class UnknownList : IBUnknownList
    {
        private readonly List<object> _items;
        public UnknownList(IEnumerable<object> items) { _items = items.ToList(); }
        public int Count => _items.Count;
        public object this[int index] => _items[index];
    }

    public class SpecificParams : IBSpecificParams
    {
        public Dictionary<string, string> Values { get; }
        public SpecificParams(Dictionary<string, string> values) { Values = values; }
        private string Read(string name) => Values.TryGetValue(name, out var v) ? v : null;
        public bool ReadBool(string name, bool defaultValue) => bool.TryParse(Read(name), out var v) ? v : defaultValue;
        public int ReadInt(string name, int defaultValue) => int.TryParse(Read(name), out var v) ? v : defaultValue;
        public string ReadStr(string name, string defaultValue) => Read(name) ?? defaultValue;
        public void WriteBool(string name, bool value) => Values[name] = value.ToString();
        public void WriteInt(string name, int value) => Values[name] = value.ToString();
        public void WriteStr(string name, string value) => Values[name] = value;
    }

    public class CoreDevice : IBSubDevice3, IBSubDeviceExtendedState, IBDevType, IBDevMessages
    {
        private readonly InMemoryCore _core;
        private int _state;
        public DeviceRecord Record { get; }
        public CoreDevice Parent { get; }
        public List<CoreDevice> Children { get; }

        public CoreDevice(InMemoryCore core, DeviceRecord record, CoreDevice parent)
        {
            _core = core;
            Record = record;
            Parent = parent;
            SpecificParams = new SpecificParams(record.Params);
            Children = record.Children.Select(x => new CoreDevice(core, x, this)).ToList();
        }

        public int SDN => Record.Sdn;
        public int DevType => Record.DevType;
        public string Name { get => Record.Name; set => Record.Name = value; }
        public bool IsActive { get => Record.Active; set => Record.Active = value; }
        public int Address { get => Record.Address; set => Record.Address = value; }
        public bool Visible { get => Record.Visible; set => Record.Visible = value; }
        // No device is ever licensed by this stand-in.
        public bool IsLicensing => false;
        public int State
        {
            get => _state;
            set
            {
                if (_state != value) _core.Print($"icon sdn={SDN} state={value}");
                _state = value;
                lock (_core.IconSets) _core.IconSets.Add(Tuple.Create(SDN, value));
            }
        }
        public object SpecificParams { get; }
        public object Childs => InternalChildrenList;
        public IBUnknownList InternalChildrenList => new UnknownList(Children);
        IBDevType IBSubDevice3.DevType => this;
        public IBDevMessages Messages => this;
        public bool IsServerConnected => true;

        public IBSubDevice AddChild(int aDevType, bool aVisible)
        {
            var record = new DeviceRecord { Sdn = _core.NextSdn(), DevType = aDevType, Visible = aVisible };
            Record.Children.Add(record);
            var child = new CoreDevice(_core, record, this);
            Children.Add(child);
            return child;
        }

        public void RemoveChild(IBSubDevice aChild)
        {
            var child = (CoreDevice)aChild;
            Children.Remove(child);
            Record.Children.Remove(child.Record);
        }

        public IBDevMessage MessageByCode(int aCode) => new DevMessage(aCode);

        public int AddState(int aState, DateTime aTime) => aState;

        public IEnumerable<CoreDevice> Self() => new[] { this }.Concat(Children.SelectMany(x => x.Self()));

        private class DevMessage : IBDevMessage
        {
            public DevMessage(int code) { NewState = code; }
            public int NewState { get; }
        }
    }

    public class MsgRecord : IBMsgRecord2
    {
        public int Sdn { get; set; }
        public int Code { get; set; }
        public DateTime Time { get; set; }
        public string DetectedStr { get; set; }
        public int State { get; set; }
        public byte[] Image { get; private set; }

        public void AttachImage(IntPtr aData, int aSize)
        {
            Image = new byte[aSize];
            System.Runtime.InteropServices.Marshal.Copy(aData, Image, 0, aSize);
        }
    }

    /// <summary>
    /// The in-memory core. The driver gets copies of its devices and writes them back with SaveLogicDeviceList.
    /// </summary>
    public class InMemoryCore : IBCore4, IBDeviceManager3, IBAppEnviron, IBEventManager, IBLicenseManager, IBLockManager, IBPersonInfoManager
    {
        private readonly string _path;
        private readonly object _lock = new object();
        private List<CoreDevice> _devices;
        private int? _lockId;
        private uint _nextListId;

        public DeviceFile File { get; }
        public bool DriverHost { get; set; }
        public TextWriter Output { get; set; } = Console.Out;
        public List<MsgRecord> Events { get; } = new List<MsgRecord>();
        public Dictionary<uint, List<uint>> LicenseLists { get; } = new Dictionary<uint, List<uint>>();
        public List<Tuple<int, int>> IconSets { get; } = new List<Tuple<int, int>>();
        public List<string> CarRequests { get; } = new List<string>();

        public InMemoryCore(string deviceFilePath, bool driverHost)
        {
            _path = deviceFilePath;
            DriverHost = driverHost;
            File = JsonConvert.DeserializeObject<DeviceFile>(System.IO.File.ReadAllText(deviceFilePath));
            _devices = Build(File.Devices);
            _lastSdn = AllDevices.Select(x => x.SDN).DefaultIfEmpty(0).Max();
        }

        private List<CoreDevice> Build(IEnumerable<DeviceRecord> records) => records.Select(x => new CoreDevice(this, x, null)).ToList();

        public void Print(string line)
        {
            lock (_lock) Output.WriteLine(line);
        }

        // SDNs are never given twice, also to devices of a copy that is not saved.
        internal int NextSdn()
        {
            lock (_lock)
                return ++_lastSdn;
        }

        private int _lastSdn;

        public IEnumerable<CoreDevice> AllDevices => _devices.SelectMany(x => x.Self());

        // IBCore4
        public IBDeviceManager DeviceManager => this;
        public IBAppEnviron AppEnviron => this;
        public IBEventManager EventManager => this;
        public IBLicenseManager LicenseManager => this;
        public IBPersonInfoManager PersonInfoManager => this;
        public IBLockManager LockManager => this;
        public bool IsDriverHost() => DriverHost;

        // IBAppEnviron: a main window, no modal form, not minimised.
        public int MainWnd => 1;
        public bool HaveModalForm => false;
        public bool AppMinimized => false;

        // IBDeviceManager
        public IBSubDevice GetSubDeviceBySdn(int aSdn) => AllDevices.FirstOrDefault(x => x.SDN == aSdn);

        public IBSubDevice GetDriverDevice(int aPort) => _devices.FirstOrDefault(x => x.DevType == 0 && x.Record.Port == aPort);

        public object LogicDeviceListByDriverID(int aDriverId) =>
            new UnknownList(File.DriverId == aDriverId ? _devices : new List<CoreDevice>());

        public IBUnknownList CloneLogicDevices(IBUnknownList aList, CloneFlags aFlags)
        {
            var records = Enumerable.Range(0, aList.Count).Select(i => ((CoreDevice)aList[i]).Record);
            var copies = JsonConvert.DeserializeObject<List<DeviceRecord>>(JsonConvert.SerializeObject(records));
            return new UnknownList(Build(copies));
        }

        public void SaveLogicDeviceList(IBUnknownList aList)
        {
            lock (_lock)
            {
                var saved = Enumerable.Range(0, aList.Count).Select(i => ((CoreDevice)aList[i]).Record).ToList();
                File.Devices = JsonConvert.DeserializeObject<List<DeviceRecord>>(JsonConvert.SerializeObject(saved));
                _devices = Build(File.Devices);
                System.IO.File.WriteAllText(_path, JsonConvert.SerializeObject(File, Formatting.Indented));
            }
            Print($"saved {aList.Count} driver device(s)");
        }

        // IBEventManager
        public IBMsgRecord CreateMessage(int aSdn, int aCode) => new MsgRecord { Sdn = aSdn, Code = aCode };

        public void ProcessMessage(IBMsgRecord aMessage)
        {
            var record = (MsgRecord)aMessage;
            lock (_lock) Events.Add(record);
            var devType = GetSubDeviceBySdn(record.Sdn)?.DevType ?? -1;
            string text = null;
            if (File.Messages.TryGetValue(devType, out var texts)) texts.TryGetValue(record.Code, out text);
            Print($"event sdn={record.Sdn} code={record.Code} time={record.Time:yyyy-MM-dd HH:mm:ss} text=\"{text}\" data=\"{record.DetectedStr}\" image={(record.Image != null ? "yes" : "no")}");
        }

        // IBLicenseManager: lists are registered, no licence is ever granted.
        public uint RegisterModule(uint aLicenseId, uint aPort)
        {
            lock (_lock)
            {
                LicenseLists[++_nextListId] = new List<uint>();
                Print($"licence list {_nextListId} registered for licence {aLicenseId}");
                return _nextListId;
            }
        }

        public void UnRegisterModule(uint aListId) { lock (_lock) LicenseLists.Remove(aListId); }
        public void AddEntitiyToList(uint aListId, uint aSdn) { lock (_lock) LicenseLists[aListId].Add(aSdn); }
        public void ClearEntitiesList(uint aListId) { lock (_lock) if (LicenseLists.TryGetValue(aListId, out var l)) l.Clear(); }
        public void GetLicense(uint aListId) => Print($"licence list {aListId} refused");

        // IBLockManager: one lock at a time.
        public bool LockDevices(int aDriverId, out int aLockId, out string aMessage)
        {
            lock (_lock)
            {
                aMessage = string.Empty;
                aLockId = -1;
                if (_lockId != null)
                {
                    aMessage = "Устройства уже заблокированы";
                    return false;
                }
                _lockId = aLockId = aDriverId;
                return true;
            }
        }

        public void Unlock(int aLockId) { lock (_lock) if (_lockId == aLockId) _lockId = null; }

        // IBPersonInfoManager: the car status of a plate from the device file.
        public XDocument GetPersonInfoEx(XDocument aRequest)
        {
            var number = aRequest.Root?.Element("params")?.Attribute("carNum")?.Value ?? string.Empty;
            lock (_lock) CarRequests.Add(number);
            Print("car status request " + number);
            if (!File.CarStatuses.TryGetValue(number, out var status))
                return new XDocument(new XElement("request_result", new XAttribute("status", "0")));
            return new XDocument(new XElement("request_result", new XAttribute("status", "1"),
                new XElement("carStatus", new XAttribute("id", status))));
        }
    }
}
