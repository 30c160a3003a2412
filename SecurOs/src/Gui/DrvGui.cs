/*
 * Connects the driver to its separately running GUI process through GuiHostProxy. Outgoing
 * requests (show or close windows, show PTZ, open configuration) are wrapped as Message packages
 * with JSON data. Requests arriving from the GUI are dispatched on thread-pool tasks to handlers
 * that call into the driver object. Each handler replies with a Result package carrying the
 * request's HostMsgId, or with an Error package holding the exception text. Opening the
 * configuration takes a device lock from the core LockManager, and the lock is released by a
 * ConfigClosed message, by the GUI process exiting, or when opening fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ESProm.Bastion.IKDv2;
using Fors.Bastion.Com;
using Newtonsoft.Json;
using SecurOs.Client;
using SecurOs.Common;
using SecurOs.Messages.Common;
using SecurOsModels;
using SecurOsModels.ConfigModels;

namespace SecurOs.Gui
{
    public class DrvGui
    {
        /// <summary>   
        ///     Проксик процесса отображения GUI. Отображением занимается внешний процесс
        /// </summary>
        public GuiHostProxy HostProxy { get; private set; }
        /// <summary>
        /// Driver object that supplies Core (the main window handle and LockManager) and the
        /// configuration, save and PTZ calls that the handlers forward to.
        /// </summary>
        private readonly IntDrvClass _intDrv;
        
        /// <summary>
        /// Guards Init and Done, so the handlers are attached at most once and are detached only
        /// after Init has run.
        /// </summary>
        private bool _init;

        /// <summary>
        /// Lock id from LockManager. The value -1 means no id was recorded, and FreeConfigLock
        /// skips Unlock in that case.
        /// </summary>
        private int _lockId = -1;
        /// <summary>
        /// Creates the proxy without connecting. The pipe is opened by Init or, if that fails, by
        /// the first SendMsg.
        /// </summary>
        public DrvGui(IntDrvClass intDrv)
        {
            _intDrv = intDrv;
            HostProxy = new GuiHostProxy();
        }
        /// <summary>
        /// The result of ConnectToHost is not checked. The handlers are attached and _init is set
        /// even if connecting failed, and each later SendMsg tries to connect again.
        /// </summary>
        public void Init()
        {
            if (_init) return;
            HostProxy.ConnectToHost();
            HostProxy.OnMsg += GuiProxyOnMsg;
            HostProxy.OnHostClosed += HostProxyOnClosed;
            _init = true;
        }
        /// <summary>
        /// Raised when the GUI process exits, so a configuration window that can no longer send
        /// ConfigClosed does not leave the devices locked. Exceptions are logged here instead of
        /// being thrown into the process-exit callback.
        /// </summary>
        private void HostProxyOnClosed(object sender, EventArgs e)
        {
            try
            {
                FreeConfigLock();
            }
            catch (Exception exception)
            {
                Logger.WriteEntry(exception.Message + exception.StackTrace + exception.InnerException, LoggerMsgLevel.Release);
            }
        }
        /// <summary>
        /// Detaches both handlers before closing the pipe. The pipe is closed without waiting for
        /// written data to drain.
        /// </summary>
        public void Done()
        {
            if (!_init) return;
            HostProxy.OnMsg -= GuiProxyOnMsg;
            HostProxy.OnHostClosed -= HostProxyOnClosed;
            HostProxy.DisconnectFromHost(false);

        }
        /// <summary>
        /// True from the start of ShowConfig until FreeConfigLock. It keeps a second configuration
        /// window, and a second lock, from being opened.
        /// </summary>
        public bool IsConfigOpen { get; private set; }
        public void ShowAll(bool visible)
        {
            // Visible travels as JSON in Message.Data. The true or false result of the send is
            // ignored here.
            var showAllInfo = new ShowAllCommandInfo() { Visible = visible };
            HostProxy.SendMsg(new DataPackage()
            {
                Type = PackageType.Message,
                Msg = new Message
                {
                    Type = GuiMessageType.ShowAll,
                    Data = JsonConvert.SerializeObject(showAllInfo)
                }
            });
        }
        public void CloseAll()
        {
            //запрос на закрытие отображаемых окон GUI
            HostProxy.SendMsg(new DataPackage()
            {
                Type = PackageType.Message,
                Msg = new Message
                {
                    Type = GuiMessageType.CloseAll
                }
            });
        }
        /// <summary>
        /// Запрос на отображения окна PTZ
        /// </summary>
        public void ShowPtz(GuiCamInfo guiCam)
        {
            // The main application window handle is sent along with the camera. As with ShowAll, a
            // failed delivery is not reported.
            var ptzViewInfo = new PtzViewInfo()
            {
                Handle = _intDrv.Core.AppEnviron.MainWnd,
                Camera = guiCam
            };

            HostProxy.SendMsg(new DataPackage()
            {
                Type = PackageType.Message,
                Msg = new Message
                {
                    Type = GuiMessageType.ShowPtz,
                    Data = JsonConvert.SerializeObject(ptzViewInfo)
                }
            });
        }
        /// <summary>
        /// Запрос на отображения окна конфигурации
        /// </summary>
        public void ShowConfig()
        {
            // Re-entry returns at once while a window is open, so the lock below is not taken
            // twice.
            if (IsConfigOpen)
                return;
            try
            {
                // Set before anything can fail. Every failing path below reaches FreeConfigLock,
                // which clears the flag again.
                IsConfigOpen = true;
                // If the lock is refused, the window still opens, but with EditedMode false. The
                // user has already seen the refusal text by then.
                var isOk = ConfigLockDevices(out _lockId);
             
                var windowInfo = new WindowInfo()
                {
                    Handle = _intDrv.Core.AppEnviron.MainWnd,
                    EditedMode = isOk
                };
                var sendResult = HostProxy.SendMsg(new DataPackage()
                {
                    Type = PackageType.Message,
                    Msg = new Message
                    {
                        Type = GuiMessageType.GetConfig,
                        Data = JsonConvert.SerializeObject(windowInfo)

                    }
                });
                // SendMsg returns the GUI's acknowledgement result, so true means the GUI accepted
                // the request, and the lock stays held until ConfigClosed arrives or the host
                // exits. A false result or an exception falls through and releases the lock.
                if (sendResult)
                    return;
            }
            catch (Exception exception)
            {
                Logger.WriteEntry(exception.Message + exception.StackTrace + exception.InnerException, LoggerMsgLevel.Release);
            }

            FreeConfigLock();
        }

        /// <summary>
        /// Блокирует возможность редактирования и управления устройствами драйвера
        /// </summary>
        private bool ConfigLockDevices(out int lockId)
        {
            var mess = "";
            // The out message is the LockManager's refusal text. It is shown in a modal warning
            // box, which blocks this thread until the user dismisses it.
            var isOk = _intDrv.Core.LockManager.LockDevices(DriverConst.DriverId, out lockId, out mess);
            if(!isOk)
                MessageBox.Show(mess, DriverConst.DriverName, MessageBoxButton.OK, MessageBoxImage.Warning );
            return isOk;
        }

        /// <summary>
        ///  Снимает блокировку устройств 
        /// </summary>
        private void ConfigUnlockDevices(int lockId)
        {
            // Nothing is unlocked when Core is null.
            _intDrv.Core?.LockManager.Unlock(lockId);
        }
        /// <summary>
        /// Отмечает закрытие окна конфигурации и снимает блокировку устройств
        /// </summary>
        private void FreeConfigLock()
        {
            // Cleared before unlocking, so the flag drops even if Unlock throws.
            IsConfigOpen = false;
            if (_lockId != -1)
                ConfigUnlockDevices(_lockId);
        }
        private void ProcessGetConfigMsg(DataPackage pack)
        {
            // Builds the driver configuration with the request's Result flag passed inverted (the
            // save path passes false). The reply is a Result package that reuses the request's
            // HostMsgId, so the GUI can match it to its request. On any exception the reply is an
            // Error package holding the message and stack trace.
            try
            {
                //формирование текущей конфигурации для отображения
                var cfgModels = this._intDrv.GetDriverInfoModels(!pack.Msg.Result);

                var dataStr = JsonConvert.SerializeObject(new ConfigInfoModel() { DriverInfoModels = cfgModels });
                HostProxy.SendMsg(new DataPackage()
                {
                    Type = PackageType.Result,
                    HostMsgId = pack.HostMsgId,
                    Msg = new Message
                    {
                        Type = GuiMessageType.GetConfig,
                        Data = dataStr,
                        Result = true
                    }
                });
            }
            catch (Exception exception)
            {
                HostProxy.SendMsg(new DataPackage()
                {
                    Type = PackageType.Result,
                    HostMsgId = pack.HostMsgId,
                    Msg = new Message
                    {
                        Type = GuiMessageType.Error,
                        Data = exception.Message + exception.StackTrace,
                        Result = true

                    }
                });
            }

        }
        /// <summary>
        /// Probes one registrator and returns a copy of its settings with a state and a camera
        /// list. The inner try sorts failures of the two ServerSdk calls:
        /// UnauthorizedAccessException gives PasswordIncorrect, and anything else gives
        /// ServerConnectError. If the camera query itself fails, camInfos stays the empty list. If
        /// the query succeeds but the socket check fails, the cameras already fetched are kept.
        /// Null is returned only for an OperationCanceledException thrown outside the inner try.
        /// </summary>
        private static RegistratorInfo GetRegistratorInfo(RegistratorInfo info)
        {
            try
            {
                var camInfos = new List<CamInfo>();
                var state = RegistratorState.Connected;
                try
                {
                    camInfos = ServerSdk.GetServerCams(info.HostName, info.Port, info.Login, info.Password);
                    ServerSdk.CheckSocket(info.HostName, info.SocketPort);//проверка сокета
                }
                catch(UnauthorizedAccessException)
                {
                    state = RegistratorState.PasswordIncorrect;
                }
                catch (Exception)
                {
                    state = RegistratorState.ServerConnectError;
                }
                // A null camera list gives null AvailableCams, and null entries are dropped. For
                // example, cameras [A, null, B] become two GuiCamInfo entries.
                var guiCams = camInfos?.Where(x => x != null).Select(x => new GuiCamInfo()
                {
                    Input = x.Input,
                    Name = x.Name,
                    Connected = x.State.IsConnected(),
                    Enabled = x.Enabled
                }).ToList();
                return new RegistratorInfo()
                {
                    HostName = info.HostName,
                    Password = info.Password,
                    Login = info.Login,
                    Connected = state == RegistratorState.Connected,
                    State = state,
                    Port = info.Port,
                    Name = info.Name,
                    Sdn = info.Sdn,
                    AvailableCams = guiCams,
                    IsActive = info.IsActive
                };
            }
            catch (OperationCanceledException)
            {
            }
            return null;
        }
        /// <summary>
        /// A host name that Utils.CheckIp rejects raises FormatException, which the catch turns
        /// into an Error reply. Otherwise the reply goes out under GetServer with the probe result,
        /// which serializes as null when GetRegistratorInfo returned null.
        /// </summary>
        private void ProcessGetRegistratorInfoMsg(DataPackage pack)
        {
            try
            {
                var info = JsonConvert.DeserializeObject<RegistratorInfo>(pack.Msg.Data);
                if(!Utils.CheckIp(info.HostName))
                    throw new FormatException("Неверный формат IP адреса" + info.HostName);

                var guiRegistrators = GetRegistratorInfo(info);
                var dataStr = JsonConvert.SerializeObject(guiRegistrators);
                HostProxy.SendMsg(new DataPackage()
                {
                    HostMsgId = pack.HostMsgId,
                    Type = PackageType.Result,
                    Msg = new Message
                    {
                        Type = GuiMessageType.GetServer,
                        Data = dataStr
                    }
                });
            }
            catch (Exception exception)
            {
                HostProxy.SendMsg(new DataPackage()
                {
                    Type = PackageType.Result,
                    HostMsgId = pack.HostMsgId,
                    Msg = new Message
                    {
                        Type = GuiMessageType.Error,
                        Data = exception.Message + exception.StackTrace,
                        Result = true
                    }
                });
            }
        }
        /// <summary>
        /// Saves the configuration sent by the GUI, then rebuilds it from the driver and sends that
        /// back. The GUI therefore receives what the driver holds after saving, not what it sent.
        /// Failures are both logged and returned as an Error reply.
        /// </summary>
        private void ProcessSaveConfigMsg(DataPackage pack)
        {
            try
            {
                var info = JsonConvert.DeserializeObject<ConfigInfoModel>(pack.Msg.Data);
                _intDrv.SaveConfig(info.DriverInfoModels);
                //формирование конфигурации драйвера для отправки
                var drInfos = _intDrv.GetDriverInfoModels(false);
                var dataStr = JsonConvert.SerializeObject(new ConfigInfoModel() { DriverInfoModels = drInfos });
                HostProxy.SendMsg(new DataPackage()
                {
                    Type = PackageType.Result,
                    HostMsgId = pack.HostMsgId,
                    Msg = new Message
                    {
                        Type = GuiMessageType.SaveConfig,
                        Data = dataStr,
                        Result = true
                    }
                });
            }
            catch (Exception exception)
            {
                Logger.WriteEntry(exception.Message + exception.StackTrace + exception.InnerException, LoggerMsgLevel.Release);
                HostProxy.SendMsg(new DataPackage()
                {
                    Type = PackageType.Result,
                    HostMsgId = pack.HostMsgId,
                    Msg = new Message
                    {
                        Type = GuiMessageType.Error,
                        Data = exception.Message + exception.StackTrace,
                        Result = true
                    }
                });
            }
        }
        /// <summary>
        /// Calls the preset on the device named by Sdn and echoes the request back as the reply
        /// data. The reply leaves Result unset.
        /// </summary>
        private void ProcessCallPtzPreset(DataPackage pack)
        {
            try
            {
                
                var presetInfo = JsonConvert.DeserializeObject<PtzPresetCommandInfo>(pack.Msg.Data);
                _intDrv.CallPtz(presetInfo.Sdn, presetInfo.Preset, 60);
                var dataStr = JsonConvert.SerializeObject(presetInfo);
                HostProxy.SendMsg(new DataPackage()
                {
                    HostMsgId = pack.HostMsgId,
                    Type = PackageType.Result,
                    Msg = new Message
                    {
                        Type = GuiMessageType.PtzCallPresetCmd,
                        Data = dataStr
                    }
                });
            }
            catch (Exception exception)
            {
                HostProxy.SendMsg(new DataPackage()
                {
                    Type = PackageType.Result,
                    HostMsgId = pack.HostMsgId,
                    Msg = new Message
                    {
                        Type = GuiMessageType.Error,
                        Data = exception.Message + exception.StackTrace,
                        Result = true
                    }
                });
            }
        }
        /// <summary>
        /// Forwards the move command with its speed to the driver and echoes it back, the same way
        /// ProcessCallPtzPreset does.
        /// </summary>
        private void ProcessPtzCmd(DataPackage pack)
        {
            try
            {
                
                var moveCmd = JsonConvert.DeserializeObject<PtzCommandInfo>(pack.Msg.Data);
                _intDrv.ExecutePtzCommand(moveCmd.Sdn, moveCmd.Cmd, moveCmd.Speed);
                var dataStr = JsonConvert.SerializeObject(moveCmd);
                HostProxy.SendMsg(new DataPackage()
                {
                    HostMsgId = pack.HostMsgId,
                    Type = PackageType.Result,
                    Msg = new Message
                    {
                        Type = GuiMessageType.PtzMoveCmd,
                        Data = dataStr
                    }
                });
            }
            catch (Exception exception)
            {
                HostProxy.SendMsg(new DataPackage()
                {
                    Type = PackageType.Result,
                    HostMsgId = pack.HostMsgId,
                    Msg = new Message
                    {
                        Type = GuiMessageType.Error,
                        Data = exception.Message + exception.StackTrace,
                        Result = true
                    }
                });
            }
        }
        /// <summary>
        /// Обработка сообщений от внешнего GUI
        /// </summary>
        private void GuiProxyOnMsg(object sender, DataPackage pack)
        {
            // Handling runs off the pipe reader thread. The handlers call SendMsg, which blocks
            // until the reader delivers the CallDone acknowledgement. Handling the message inline
            // on the reader would therefore stall each reply for the whole wait time.
            Task.Run(() =>
           {
               try
               {
                   // Message types not listed here are ignored without any reply. CheckCredentials
                   // is only logged.
                   switch (pack.Msg.Type)
                   {
                       //получение привязок регистраторов
                       case GuiMessageType.GetServer:
                           ProcessGetRegistratorInfoMsg(pack);
                           break;
                       //запрос конфигурации отображения
                       case GuiMessageType.GetConfig:
                           ProcessGetConfigMsg(pack);
                           break;
                       //запрос на изменения конфигурации устройства 
                       case GuiMessageType.SaveConfig:
                           ProcessSaveConfigMsg(pack);
                           break;
                       //событие закрытия окна конфигурации
                       case GuiMessageType.ConfigClosed:
                           // ConfigClosed gets no reply. It only releases the lock and clears the
                           // open flag.
                           FreeConfigLock();
                           break;
                       //команды управления PTZ
                       case GuiMessageType.PtzMoveCmd:
                           ProcessPtzCmd(pack);
                           break;
                       case GuiMessageType.PtzCallPresetCmd:
                           ProcessCallPtzPreset(pack);
                           break;
                       case GuiMessageType.CheckCredentials:
                           Logger.WriteEntry(string.Format("Операция не реализована {0}", pack.Msg.Type), LoggerMsgLevel.Release);
                           break;
                   }
               }
               catch (Exception exception)
               {
                   // Catches exceptions from FreeConfigLock, and failures while sending an error
                   // reply, since the Process methods catch their own other failures. The package
                   // data is logged with them.
                   Logger.WriteEntry(exception.Message + "\n" + exception.StackTrace + "\n" + exception.InnerException + "\n" + pack?.Msg?.Data, LoggerMsgLevel.Release);
               }
           });
        }

    }
}
