// Stand-in for the security-system core: the interfaces the driver calls, with only the members it calls.
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Fors.Bastion.Com
{
    /// <summary>Source of a device command.</summary>
    public enum TControlSource { rtEvent, rtOperator }

    public interface IBDriverInfo2
    {
        int DRIVERID { get; }
        Guid DriverClassCLSID { get; }
    }

    [Guid("41BFC632-799E-4A94-B73D-AFDFC3BD584F")]
    public interface IBCustomDeviceClass
    {
        object Core { get; set; }
        object CreateInst(int aPort, int aSocket);
        IBNetDriver CreateClient(int aPort, int aSocket);
        bool RemoteControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource, string AParamValue);
        void DrvWindows(int AAction);
        void ReloadConfig(int aDeviceNo);
    }

    public interface IBCustomDevice
    {
        bool ControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource, string AParamValue);
        void Restore();
        void Wait();
        void DestroyDone();
    }

    public interface IBNetDriver
    {
        bool ControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource, string AParamValue);
        void DestroyDone();
    }

    public interface IBCore
    {
        ESProm.Bastion.IKDv2.IBDeviceManager DeviceManager { get; }
        IBAppEnviron AppEnviron { get; }
        IBEventManager EventManager { get; }
    }

    public interface IBAppEnviron
    {
        int MainWnd { get; }
        bool HaveModalForm { get; }
        bool AppMinimized { get; }
    }

    public interface IBSubDevice
    {
        int SDN { get; }
        int DevType { get; }
        string Name { get; set; }
        bool IsActive { get; set; }
        int Address { get; set; }
        bool Visible { get; set; }
        bool IsLicensing { get; }
        int State { get; set; }
        object SpecificParams { get; }
        object Childs { get; }
        IBSubDevice AddChild(int aDevType, bool aVisible);
        void RemoveChild(IBSubDevice aChild);
    }

    public interface IBSubDevice2 : IBSubDevice
    {
        ESProm.Bastion.IKDv2.IBUnknownList InternalChildrenList { get; }
    }

    public interface IBSubDevice3 : IBSubDevice2
    {
        new IBDevType DevType { get; }
    }

    public interface IBDevType
    {
        IBDevMessages Messages { get; }
    }

    public interface IBDevMessages
    {
        IBDevMessage MessageByCode(int aCode);
    }

    public interface IBDevMessage
    {
        int NewState { get; }
    }

    public interface IBSubDeviceExtendedState
    {
        bool IsServerConnected { get; }
        int AddState(int aState, DateTime aTime);
    }

    public interface IBSpecificParams
    {
        bool ReadBool(string name, bool defaultValue);
        int ReadInt(string name, int defaultValue);
        string ReadStr(string name, string defaultValue);
        void WriteBool(string name, bool value);
        void WriteInt(string name, int value);
        void WriteStr(string name, string value);
    }

    public interface IBMsgRecord
    {
        int Code { get; }
        DateTime Time { get; set; }
        string DetectedStr { get; set; }
        int State { get; set; }
    }

    public interface IBMsgRecord2 : IBMsgRecord
    {
        void AttachImage(IntPtr aData, int aSize);
    }

    public interface IBEventManager
    {
        IBMsgRecord CreateMessage(int aSdn, int aCode);
        void ProcessMessage(IBMsgRecord aMessage);
    }

    public interface IBLicenseManager
    {
        uint RegisterModule(uint aLicenseId, uint aPort);
        void UnRegisterModule(uint aListId);
        void AddEntitiyToList(uint aListId, uint aSdn);
        void ClearEntitiesList(uint aListId);
        void GetLicense(uint aListId);
    }

    public interface IBLockManager
    {
        bool LockDevices(int aDriverId, out int aLockId, out string aMessage);
        void Unlock(int aLockId);
    }

    public interface IBPersonInfoManager
    {
        XDocument GetPersonInfoEx(XDocument aRequest);
    }
}

namespace ESProm.Bastion.IKDv2
{
    using Fors.Bastion.Com;

    public interface IBUnknownList
    {
        int Count { get; }
        object this[int index] { get; }
    }

    public interface IBDeviceManager
    {
        IBSubDevice GetSubDeviceBySdn(int aSdn);
        IBSubDevice GetDriverDevice(int aPort);
        object LogicDeviceListByDriverID(int aDriverId);
        void SaveLogicDeviceList(IBUnknownList aList);
    }

    public interface IBDeviceManager2 : IBDeviceManager
    {
        IBUnknownList CloneLogicDevices(IBUnknownList aList, Devices.CloneFlags aFlags);
    }

    public interface IBDeviceManager3 : IBDeviceManager2
    {
    }

    public interface IBCore2 : IBCore
    {
        IBLicenseManager LicenseManager { get; }
        IBPersonInfoManager PersonInfoManager { get; }
    }
}

namespace ESProm.Bastion.IKDv2.Sources
{
    public interface IBCore3 : IBCore2
    {
        Fors.Bastion.Com.IBLockManager LockManager { get; }
    }

    public interface IBCore4 : IBCore3
    {
        bool IsDriverHost();
    }
}

namespace ESProm.Bastion.IKDv2.Devices
{
    [System.Flags]
    public enum CloneFlags { None = 0, WithIgnorances = 1, IncrementCounter = 2 }
}

namespace ESProm.Addons.NDebug.Common
{
    public enum NDebugColor { Black, Red, Green, Yellow, Blue, Magenta, Cyan, White, DarkGoldenrod }

    public enum LogEventType { Information, Warning, Error }

    /// <summary>The core's debug output: written to stderr.</summary>
    public static class NDebugCommon
    {
        public static void LogEvent(LogEventType type, string source, string message) =>
            Console.Error.WriteLine($"[{type}] {source}: {message}");

        public static void OutputDebugEvent(NDebugColor color, string message, string source) =>
            Console.Error.WriteLine($"[debug] {source}: {message}");
    }
}
