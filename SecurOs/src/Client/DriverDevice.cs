/*
 * A driver-level device that receives inbound messages from its Messenger's sender and routes them
 * to registrator and camera children. Initialize subscribes the handler and sends the polyscreen
 * settings command; Done removes the subscription, so the two calls are paired. Each message is
 * matched to a child Registrator by the RegistratorIP parameter, compared without regard to case.
 * Window-close events then go to a camera, where window layouts are stored in or removed from
 * Root.OpenWindows. Archive-interval and video-restart requests go to the registrator and are
 * answered with commands. ShowAll and CloseAll send driver-wide window commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SecurOs.Common;
using SecurOs.Contracts;
using SecurOs.Messages;
using SecurOs.Messages.Messages;
using SecurOs.Messages.Messages.Commands;
using SecurOs.Models;
using SecurOs.Transport;
using SecurOsModels;
using SecurOsModels.ConfigModels;

namespace SecurOs.Client
{
    /// <summary>
    /// Драйвер устройства
    /// </summary>
    public class DriverDevice : Device
    {
        /// <summary>
        /// Reads through Messenger without a null check, so Root must be set; a null Root throws
        /// NullReferenceException.
        /// </summary>
        public bool IsDriverHost => Messenger.IsDriverHost;

        #region DriverActions

        /// <summary>
        /// Список команд для событий от камеры
        /// </summary>
        private static readonly List<CommandsType> CameraEventList =
            new List<CommandsType>
            {
                CommandsType.ArchiveWindowCloseInfo,
                CommandsType.LiveWindowCloseInfo,
                CommandsType.LiveMode,
            };

        #endregion

        /// <summary>
        /// A driver always builds its nested devices (the base flag is true) and copies both
        /// settings objects from its model.
        /// </summary>
        public DriverDevice(DriverModel model, Device parent, IntDrvClass root) : base(model, parent, root, true)
        {
            DrvSettings = model.DrvSettings;
            ScreenSettings = model.ScreenSettings;
        }

        /// <summary>
        /// Настройки драйвера
        /// </summary>
        public DriverSettings DrvSettings { get; }

        /// <summary>
        /// Настройки полиэкрана
        /// </summary>
        public PolyscreenSettings ScreenSettings { get; }

        /// <summary>
        /// Инициализация
        /// </summary>
        public override void Initialize()
        {
            try
            {
                // Resets DevState to Not before any messaging is set up.
                base.Initialize();

                // The handler is subscribed before the settings command is sent. Because the whole
                // body sits in one try, a failure in an earlier step skips the later steps and is
                // only logged.
                Messenger.EnabledDebugConsole = DrvSettings.EnabledDebugMsg;
                Messenger.Sender.OnMsgEvent += Instance_InputMessageEvent;
                //apply settings to bastion
                SendApplyPolyscreenSettings();
            }
            catch (Exception e)
            {
                Logger.WriteEntry(e.Message + "\n" + e.StackTrace + "\n" + e.InnerException, LoggerMsgLevel.Release);
            }
        }

        /// <summary>
        /// Removes the handler before releasing the children; the -= is harmless if Initialize
        /// never subscribed it.
        /// </summary>
        public override void Done()
        {
            Messenger.Sender.OnMsgEvent -= Instance_InputMessageEvent;

            base.Done();
        }

        public void SendApplyPolyscreenSettings()
        {
            // Fire-and-forget: the bool result of SendCommandAsync is ignored.
            Messenger.Sender.SendCommandAsync(new ApplyPolyscreenSettingsCommand
            {
                SettingsFile = DriverConst.SplSrcFilePath,
                Driver = DriverConst.Driver
            });
        }

        private void Instance_InputMessageEvent(Messages.Messages.OutputMessage inputMessage)
        {
            try
            {
                // A message without a non-empty RegistratorIP parameter is ignored.
                string hostName = null;
                if (inputMessage.Command.CommandParams.ContainsKey("RegistratorIP"))
                {
                    hostName = inputMessage.Command.CommandParams["RegistratorIP"]?.ToString();
                }

                if (string.IsNullOrEmpty(hostName))
                {
                    return;
                }

                // Only Registrator children are searched, and the first match wins; for example,
                // "HOST-A" matches a registrator whose HostName is "host-a".
                var dev = NestedDeviceList
                    .Where(x => x is Registrator)
                    .Cast<Registrator>()
                    .FirstOrDefault(x => string.Equals(x.HostName, hostName, StringComparison.OrdinalIgnoreCase));

                if (dev == null)
                {
                    return;
                }

                // Commands listed in CameraEventList go to a camera. LiveMode is on that list but
                // ProcessCameraMessage has no case for it, so after the camera lookup a LiveMode
                // message has no effect.
                if (CameraEventList.Contains(inputMessage.Command.Commands))
                {
                    // A missing or non-numeric CameraIndex throws, and the catch below logs it.
                    int camIndex = int.Parse(inputMessage.Command.CommandParams["CameraIndex"].ToString());
                    // A camera index that the registrator does not use is dropped silently.
                    var cam = dev.GetUsedCam(camIndex);
                    if (cam == null)
                    {
                        return;
                    }

                    ProcessCameraMessage(inputMessage.Command, cam);
                }
                else
                {
                    // All other commands go to the registrator, including types that
                    // ProcessDvrMessage does not handle; those fall through its switch and do
                    // nothing.
                    ProcessDvrMessage(inputMessage.Command, dev);
                }
            }
            catch (Exception e)
            {
                Logger.WriteEntry(e.Message + "\n" + e.StackTrace + "\n" + e.InnerException, LoggerMsgLevel.Release);
            }
        }

        /// <summary>
        /// Обработка сообщения от камеры
        /// </summary>
        private void ProcessCameraMessage(OutputCommandBase command, Camera cam)
        {
            // The command is cast to its concrete type according to Commands. CameraIndex.Value
            // throws when the index is null, and the caller's catch logs it.
            switch (command.Commands)
            {
                case CommandsType.LiveWindowCloseInfo:
                    var closeLiveInfo = (LiveWindowCloseInfoCommand)command;
                    // If RememberWindow is true, the window geometry is stored under the
                    // registrator IP, camera input and Live type; otherwise any stored Live entry
                    // for that key is removed.
                    if (closeLiveInfo.RememberWindow)
                    {
                        // A live window stores the current local time, because a live view has no
                        // playback position.
                        Root?.OpenWindows.Add(closeLiveInfo.RegistratorIP, cam.Input, new StoredWindow
                        {
                            CameraIndex = closeLiveInfo.CameraIndex.Value,
                            Type = StoredWindowType.Live,
                            Height = (int)closeLiveInfo.Height,
                            Width = (int)closeLiveInfo.Width,
                            Time = DateTime.Now,
                            Top = (int)closeLiveInfo.CoordinateY,
                            Left = (int)closeLiveInfo.CoordinateX,
                        });
                    }
                    else
                    {
                        Root?.OpenWindows.Remove(closeLiveInfo.RegistratorIP, cam.Input, StoredWindowType.Live);
                    }

                    break;
                case CommandsType.ArchiveWindowCloseInfo:
                    var closeArchiveInfo = (ArchiveWindowCloseInfoCommand)command;
                    if (closeArchiveInfo.RememberWindow)
                    {
                        // An archive window stores the playback time carried in the command, not
                        // the current time.
                        Root?.OpenWindows.Add(closeArchiveInfo.RegistratorIP, cam.Input, new StoredWindow
                        {
                            CameraIndex = closeArchiveInfo.CameraIndex.Value,
                            Type = StoredWindowType.Archive,
                            Time = closeArchiveInfo.Time,
                            Height = (int)closeArchiveInfo.Height,
                            Width = (int)closeArchiveInfo.Width,
                            Top = (int)closeArchiveInfo.CoordinateY,
                            Left = (int)closeArchiveInfo.CoordinateX,
                        });
                    }
                    else
                    {
                        Root?.OpenWindows.Remove(closeArchiveInfo.RegistratorIP, cam.Input, StoredWindowType.Archive);
                    }

                    break;
            }
        }

        /// <summary>
        /// Обработка сообщения от регистратора
        /// </summary>
        private void ProcessDvrMessage(CommandBase command, Registrator dvr)
        {
            switch (command.Commands)
            {
                // The requested start is cut to midnight of its day, so a StartTime of 14:30 asks
                // for intervals from 00:00 of that day up to now.
                case CommandsType.GetArchiveIntervals:
                    var getArchiveIntervals = command as GetArchiveIntervalsCommand;
                    var archiveIntervalsList = new List<ArchiveInterval>();
                    // Intervals are fetched only in the RegistratedWork state; in any other state
                    // an empty list is still serialized and sent back.
                    if (dvr.State == RegistratorState.RegistratedWork)
                    {
                        var date = new DateTime(getArchiveIntervals.StartTime.Value.Year,
                            getArchiveIntervals.StartTime.Value.Month, getArchiveIntervals.StartTime.Value.Day);
                        // Result blocks the message handler until the registrator returns its
                        // intervals.
                        var archiveIntervals =
                            dvr.GetArchiveIntervals(getArchiveIntervals.CameraIndex.Value, date, DateTime.Now).Result;
                        if (archiveIntervals != null)
                        {
                            archiveIntervalsList.AddRange(archiveIntervals.Select(rec => new ArchiveInterval
                            {
                                StartTime = rec.Start,
                                EndTime = rec.Stop
                            }));
                        }
                    }

                    // The intervals go back as an XML string, together with the camera and window
                    // indexes from the request.
                    Messenger.Sender.SendCommandAsync(new SetArchiveIntervalsCommand()
                    {
                        RegistratorIP = dvr.HostName,
                        ArchiveIntervalsList = XmlHelper.SerializeObject(archiveIntervalsList),
                        CameraIndex = getArchiveIntervals.CameraIndex,
                        WindowIndex = getArchiveIntervals.WindowIndex,
                    });
                    break;

                case CommandsType.QueryRestartVideo:
                    var queryRestartVideo = command as QueryRestartVideoCommand;
                    // If the camera is not found, no RestartVideoCommand is sent.
                    var cam = dvr.GetUsedCam(queryRestartVideo.CameraIndex.Value);
                    if (cam == null)
                    {
                        return;
                    }
                    
                    // The reply carries the camera's current live stream ID, type and URL.
                    var liveStream = cam.GetLiveStream();
                    Messenger.Sender.SendCommandAsync(new RestartVideoCommand()
                    {
                        RegistratorIP = dvr.HostName,
                        StreamID = liveStream.StreamID,
                        StreamVideoType = liveStream.Type,
                        LiveUrl = liveStream.Url,
                        CameraIndex = queryRestartVideo.CameraIndex,
                    });
                    break;

                case CommandsType.QueryRestartArchiveVideo:
                    var queryRestartArchiveVideo = command as QueryRestartArchiveVideoCommand;
                    cam = dvr.GetUsedCam(queryRestartArchiveVideo.CameraIndex.Value);
                    if (cam == null)
                    {
                        return;
                    }
                    
                    // The archive stream is opened at the requested StartTime, and that StartTime
                    // is echoed in the reply.
                    var archiveStream = cam.GetArchiveStream(queryRestartArchiveVideo.StartTime.Value);
                    Messenger.Sender.SendCommandAsync(new RestartArchiveVideoCommand()
                    {
                        RegistratorIP = dvr.HostName,
                        Driver = DriverConst.Driver,
                        StreamID = "",
                        StreamVideoType = archiveStream.Type,
                        Url = archiveStream.Url,
                        CameraIndex = queryRestartArchiveVideo.CameraIndex,
                        WindowIndex = queryRestartArchiveVideo.WindowIndex.Value,
                        StartTime = queryRestartArchiveVideo.StartTime
                    });
                    break;
            }
        }

        public void OnClientStarted(CancellationToken token)
        {
            try
            {
                // Only active registrators are started. A cancellation is rethrown to the caller;
                // any other exception ends the loop silently, so registrators after the failing
                // one are not started.
                var regs = NestedDeviceList.Where(x => x is Registrator && x.IsActive).Cast<Registrator>();
                foreach (var reg in regs)
                {
                    reg.OnClientStarted(token);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Отображает или скрывает окна драйвера на полиэкране
        /// </summary>
        /// <param name="visible">True - показать окна, False - скрыть окна</param>
        public void ShowAll(bool visible)
        {
            // Sent asynchronously without waiting for a response; visible chooses between showing
            // and hiding the windows.
            Messenger.Sender.SendCommandAsync(new ShowWindowsDriverCommand()
            {
                Visible = visible,
                Driver = DriverConst.Driver
            });
        }

        /// <summary>
        /// Закрывает все окна драйвера
        /// </summary>
        /// <param name="rememberWindows">Запоминать окна или нет</param>
        public void CloseAll(bool rememberWindows)
        {
            // Stored window layouts are cleared only when windows are not to be remembered.
            if (!rememberWindows)
            {
                Root?.OpenWindows?.RemoveAll();
            }

            // Waits up to 10*1000 = 10000 ms for a ResponseCommand, with no cancellation token;
            // the response is discarded.
            Messenger.Sender.SendCommandSync<ResponseCommand>(new CloseAllDriverWindowsCommand()
            {
                Driver = DriverConst.Driver,
                RememberWindows = rememberWindows
            }, default, 10*1000);
        }
    }
}
