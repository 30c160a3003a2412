/*
 * Server-side driver object that forwards host control commands to an IntDrvClass built from the
 * owner's Core, and traces each lifecycle call to the debug output. ControlDevice routes by device
 * type to driver, camera or server handlers, with LicenseManager checks gating the camera and
 * server actions, as DriverClient does. The host drives the rest of the lifecycle. Wait finishes
 * devices, Restore reloads them, resets their states and re-registers licenses, and ReceiveLimit
 * resets states when a limit arrives for the camera license list. DestroyDone exits and releases
 * everything. Errors are logged and not passed back.
 */
using ESProm.Bastion.IKDv2;
using SecurOs.Common;
using System;
using ESProm.Addons.NDebug.Common;
using Fors.Bastion.Com;
using Logger = SecurOs.Logger;

namespace SecurOs
{
    //этот класс вызывается из серверной части только один раз при загрузке сервера БД
    public class DriverInstance : IBCustomDevice
    {
        private IntDrvClass _intDrvClass;
        private readonly DriverClass _driverClass;

        /// <summary>
        /// Read through DriverClass on each access, so Core must be set there before this object is
        /// constructed.
        /// </summary>
        private IBCore2 Core => (IBCore2) _driverClass.Core;

        public DriverInstance(int port, int socket, DriverClass driverClass)
        {
            Utils.SendDebugMessage("DriverInstance",NDebugColor.DarkGoldenrod);
            Port = port;
            Socket = socket;
            _driverClass = driverClass;
            _intDrvClass = new IntDrvClass(port, socket, Core);
            // The constructor has just assigned the field, so this message always reports True
            // once this line is reached.
            Utils.SendDebugMessage($"_intDrvClass {_intDrvClass != null}",NDebugColor.DarkGoldenrod);
        }

        public void CreateInit(int aPort, int aSocket, object aOwnerClass)
        {
            Utils.SendDebugMessage("CreateInit", NDebugColor.DarkGoldenrod);
            throw new NotImplementedException();
        }

        public void DestroyDone()
        {
            Utils.SendDebugMessage("DestroyDone",NDebugColor.DarkGoldenrod);
            // After the first call the field is null, so repeated calls only trace.
            if (_intDrvClass != null)
            {
                _intDrvClass.ExitDevices();
                _intDrvClass.Done();
                _intDrvClass = null;
            }
        }

        /// <summary>
        /// Every action on every device is reported as allowed; the license checks inside
        /// ControlDevice do the gating.
        /// </summary>
        public bool CanControlDevice(int aDeviceNo, int aActionCode, string AParams) => true;

        public bool ControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource,
            string AParamValue)
        {
            try
            {
                // Type code 0, which System, User and Driver share, goes to driver actions, 1 goes
                // to cameras and Server goes to the analytics check; other codes are ignored.
                switch (aDevType)
                {
                    //drv action
                    case DevTypeCode.Driver:
                        DriverActionExecute(aDevice, aActionCode, aAsource == TControlSource.rtEvent,
                            AParamValue);
                        break;
                    //cam action
                    case DevTypeCode.Camera:
                        CameraActionExecute(aDevice, aActionCode, aAsource == TControlSource.rtEvent,
                            AParamValue);
                        break;
                    case DevTypeCode.Server:
                        // Requires an existing, active server with at least one licensed child.
                        if (_intDrvClass.License.CheckServerLicense(aDevice))
                        {
                            switch (aActionCode)
                            {
                                //показать страницу подключения к серверу видеоаналитики
                                case DvrActionCode.UserAction:
                                    // A null or non-numeric parameter throws and is logged below.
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

            // Returned in every case, including ignored or failed actions.
            return true;
        }

        private void CameraActionExecute(int aDevice, int aActionCode, bool isReaction, string paramValue)
        {
            Utils.SendDebugMessage("CameraActionExecute",NDebugColor.DarkGoldenrod);
            // The camera must exist, report a server connection and be licensed, or every camera
            // action is skipped.
            var cameraLicense = _intDrvClass.License.CheckDeviceLicense(aDevice);
            if (!cameraLicense)
                return;
            switch (aActionCode)
            {
                case CamActionCode.SelectCam:
                    var ibcore = OwnerClass.Core as IBCore;
                    // Skipped while the host shows a modal form or is minimized.
                    if (!ibcore.AppEnviron.HaveModalForm && !ibcore.AppEnviron.AppMinimized && cameraLicense)
                        _intDrvClass.ShowVideo(aDevice, isReaction);
                    break;
                //запускаем воспроизведение видеопотока с камеры в течении определённого времени в канале {p0}
                case CamActionCode.ShowArchive:
                    // Null means play from now; otherwise the text is parsed as day.month.year
                    // hour:minute:second with a four-digit year.
                    var dtVal = paramValue == null ? DateTime.Now : _intDrvClass.DateTimeFromString(paramValue, "d.MM.yyyy H:m:s");
                    _intDrvClass.PlayArchive(aDevice, dtVal);
                    break;
                case CamActionCode.ShowPtz:
                    _intDrvClass.ShowPtz(aDevice);
                    break;
                case CamActionCode.CallPtz:
                    // The parameter is parsed as an integer and passed with the fixed value 60; a
                    // bad value throws and ControlDevice logs it.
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

        /// <summary>
        /// Only CloseAll and PlayArchive are handled here. Every other driver action code is
        /// ignored.
        /// </summary>
        private void DriverActionExecute(int aDevice, int aActionCode, bool isReaction, string paramValue)
        {
            Utils.SendDebugMessage("DriverActionExecute",NDebugColor.DarkGoldenrod);
            switch (aActionCode)
            {
                case DriverActionCode.CloseAll:
                    _intDrvClass.CloseAll();
                    break;
                case DriverActionCode.PlayArchive:
                    // aDevice and isReaction are not used by either action.
                    _intDrvClass.PlayArchive(paramValue);
                    break;
            }
        }

        public string GetActionListName() => throw new NotImplementedException();

        public int Port { get; }

        public int Socket { get; }

        public IBCustomDeviceClass OwnerClass => _driverClass;

        public void Wait()
        {
            try
            {
                Utils.SendDebugMessage("Wait",NDebugColor.DarkGoldenrod);
                // The null-conditional call makes Wait do nothing after DestroyDone.
                _intDrvClass?.DoneDevices();
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
            }
        }

        public void Restore()
        {
            try
            {
                Utils.SendDebugMessage("Restore",NDebugColor.DarkGoldenrod);
                if (_intDrvClass != null)
                {
                    // Three steps run in order: reload devices, reset device states when a
                    // messenger exists, then re-register licenses.
                    _intDrvClass.ReloadDevices();
                    _intDrvClass.Messenger?.ResetDeviceStates();
                    _intDrvClass.Relicense();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
            }
        }

        public void ReceiveLimit(uint aEntitiesListId, int aCount)
        {
            try
            {
                Utils.SendDebugMessage("ReceiveLimit",NDebugColor.DarkGoldenrod);
                if (_intDrvClass == null)
                    return;
                // GetLicenseIdByListId returns 0 for an unknown list, so only limits for the list
                // registered under the camera license id pass this check.
                if (_intDrvClass.License.GetLicenseIdByListId(aEntitiesListId) != Common.DriverConst.CamLicenseId)
                    return;
                // A null Messenger makes this a no-op.
                _intDrvClass?.Messenger?.ResetDeviceStates();
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, failures here go to the debug output and not to the
                // log file.
                Utils.SendDebugMessage(ex.Message + ex.StackTrace + ex.InnerException,NDebugColor.DarkGoldenrod);
            }
        }

        public void UpdateLicenseLimit(uint aEntitiesListId)
        {
        }

        /// <summary>
        /// Reports state 0 for every device.
        /// </summary>
        public sbyte GetDeviceState(int aDevice) => 0;

        public void OnReloadGlobals()
        {
        }

        public void SetDate(DateTime aDate)
        {
        }

        /// <summary>
        /// Both port operations always report false.
        /// </summary>
        public bool DeletePort(int aPort, int aSocketNo) => false;

        public bool UpdatePort(int aPort, int aSocketNo) => false;

        public void Synchronize()
        {
        }
    }
}
