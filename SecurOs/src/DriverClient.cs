/*
 * Network-side driver object that turns host control commands into calls on an IntDrvClass, which
 * it builds from the owner's Core and which does the device work. ControlDevice routes by device
 * type code to driver-level, camera or server handlers, and LicenseManager checks gate the camera
 * and server actions. LoadConfig, ReloadConfig and CreateInit load or reload devices, and
 * DestroyDone shuts them down and drops the IntDrvClass. Errors are caught and logged, not passed
 * back to the host.
 */
using Fors.Bastion.Com;
using System;
using ESProm.Addons.NDebug.Common;
using ESProm.Bastion.IKDv2;
using SecurOs.Common;
using Logger = SecurOs.Logger;

namespace SecurOs
{
    public class DriverClient : IBNetDriver
    {
        private IntDrvClass _intDrvClass;
        private readonly DriverClass _driverClass;

        /// <summary>
        /// Read through DriverClass on every access, so it reflects whatever the host last assigned
        /// there.
        /// </summary>
        private IBCore2 Core => (IBCore2) _driverClass.Core;

        public DriverClient(int port, int socket, DriverClass driverClass)
        {
            Port = port;
            Socket = socket;
            _driverClass = driverClass;
            // Built in the constructor, so Core must already be set on the owner.
            _intDrvClass = new IntDrvClass(port, socket, Core);
        }

        public void CreateInit(int aPort, int aSocket, object aDriverClass) => ReloadConfig();
        
        public void ReloadConfig()
        {
            _intDrvClass.ReloadDevices();
        }

        public void LoadConfig()
        {
            try
            {
                _intDrvClass.LoadDevices();
            }
            catch (Exception e)
            {
                Utils.SendDebugMessage(e.Message + e.StackTrace + e.InnerException, NDebugColor.DarkGoldenrod);
            }
        }

        public void DestroyDone()
        {
            // After the first call the field is null, so later calls do nothing.
            if (_intDrvClass == null)
                return;
            // Devices are exited before IntDrvClass.Done runs, and then the reference is dropped.
            _intDrvClass.ExitDevices();
            _intDrvClass.Done();
            _intDrvClass = null;
        }

        public bool ControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource,
            string AParamValue)
        {
            try
            {
                // DevTypeCode.System, User and Driver all equal 0, so any type code 0 lands in the
                // Driver case; codes other than 0, 1 and Server are ignored.
                switch (aDevType)
                {
                    //drv action
                    case DevTypeCode.Driver:
                        // isReaction is true only when the command comes from an event source
                        // (TControlSource.rtEvent).
                        DriverActionExecute(aDevice, aActionCode, aAsource == TControlSource.rtEvent,
                            AParamValue);
                        break;
                    //cam action
                    case DevTypeCode.Camera:
                        CameraActionExecute(aDevice, aActionCode, aAsource == TControlSource.rtEvent,
                            AParamValue);
                        break;
                    case DevTypeCode.Server:
                        // The server action runs only if the server exists, is active and has at
                        // least one licensed child.
                        if (_intDrvClass.License.CheckServerLicense(aDevice))
                        {
                            switch (aActionCode)
                            {
                                //показать страницу подключения к серверу видеоаналитики
                                case DvrActionCode.UserAction:
                                    // AParamValue must be an integer here; a null or non-numeric
                                    // value throws and is logged by the catch below.
                                    _intDrvClass.UserActionExecute(aDevice, int.Parse(AParamValue));
                                    break;
                            }
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
            }

            // The result is true even when the action was ignored or failed.
            return true;
        }

        private void CameraActionExecute(int aDevice, int aActionCode, bool isReaction, string paramValue)
        {
            // CheckDeviceLicense requires the camera to exist, report a server connection and be
            // licensed; otherwise every camera action is skipped.
            var cameraLicense = _intDrvClass.License.CheckDeviceLicense(aDevice);
            if (!cameraLicense)
                return;
            switch (aActionCode)
            {
                case CamActionCode.SelectCam:
                    var ibcore = OwnerClass.Core as IBCore;
                    // Video is shown only while the host application has no modal form open and is
                    // not minimized; otherwise the selection is dropped.
                    if (!ibcore.AppEnviron.HaveModalForm && !ibcore.AppEnviron.AppMinimized && cameraLicense)
                        _intDrvClass.ShowVideo(aDevice, isReaction);
                    break;
                //запускаем воспроизведение видеопотока с камеры в течении определённого времени в канале {p0}
                case CamActionCode.ShowArchive:
                    // A null parameter plays from the current time. Otherwise the text is parsed
                    // as day, month, year and hour, minute, second, with a two-digit month, a
                    // four-digit year and no leading zeros on the other parts.
                    var dtVal = paramValue == null ? DateTime.Now : _intDrvClass.DateTimeFromString(paramValue, "d.MM.yyyy H:m:s");
                    _intDrvClass.PlayArchive(aDevice, dtVal);
                    break;
                case CamActionCode.ShowPtz:
                    _intDrvClass.ShowPtz(aDevice);
                    break;
                case CamActionCode.CallPtz:
                    // The parameter is parsed as an integer and passed together with the fixed
                    // value 60.
                    _intDrvClass.CallPtz(aDevice, int.Parse(paramValue), 60);
                    break;
                //фиксируем отрезок видео с камеры в течении определённого времени в архиве в канале {p0}
                case CamActionCode.RecordFragment:
                    _intDrvClass.RecordFragment(aDevice);
                    break;
                case CamActionCode.StartRecord:
                    _intDrvClass.StartRecord(aDevice);
                    break;
                case CamActionCode.StopRecord:
                    _intDrvClass.StopRecord(aDevice);
                    break;
            }
        }

        private void DriverActionExecute(int aDevice, int aActionCode, bool isReaction, string paramValue)
        {
            switch (aActionCode)
            {
                //конфигурация модуля
                case DriverActionCode.ShowConfig:
                    _intDrvClass.ShowConfig();
                    break;
                //все объекты модуля
                case DriverActionCode.ShowAll:
                    throw new NotImplementedException("DriverActionCode.ShowAll");
                case DriverActionCode.SelectAll:
                    throw new NotImplementedException("DriverActionCode.SelectAll");
                case DriverActionCode.CloseAll:
                    _intDrvClass.CloseAll();
                    break;
                //showTime - временной код (для архива) p0
                case DriverActionCode.PlayArchive:
                    // Only the parameter text is passed; aDevice is not used for this action.
                    _intDrvClass.PlayArchive(paramValue);
                    break;
            }
        }

        public void ShowWindows(bool visible)
        {
            try
            {
                // Errors are logged here instead of reaching DriverClass.DrvWindows.
                _intDrvClass.ShowAll(visible);
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
            }
        }

        public void UpdateLicenseObject(int AObjectID, bool aFlag)
        {
        }

        public void ReceiveLimit(int AModuleCID, int aCount)
        {
        }

        public int Port { get; }

        public int Socket { get; }

        /// <summary>
        /// SelectCam reaches the host core through this, cast to IBCore.
        /// </summary>
        public IBCustomDeviceClass OwnerClass => _driverClass;
    }
}
