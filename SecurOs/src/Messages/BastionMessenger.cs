using System;
using Fors.Bastion.Com;
using ESProm.Bastion.IKDv2.Devices;
using ESProm.Bastion.IKDv2.Sources;
using SecurOs.Client;
using SecurOs.Common;
using SecurOs.Transport;

namespace SecurOs.Messages
{
    /// <summary>
    /// Передаёт сообщения и состояния устройств в ядро бастиона
    /// </summary>
    public class BastionMessenger
    {
        /// <summary>
        /// Включена ли консоль отладки
        /// </summary>
        public bool EnabledDebugConsole { get; set; }

        /// <summary>
        /// Кора бастиона
        /// </summary>
        private readonly IBCore _core;

        /// <summary>
        /// Драйвер
        /// </summary>
        private readonly IntDrvClass _intDrv;

        /// <summary>
        /// Драйвер запущен в рантайм или как IKD драйвер 
        /// </summary>
        public bool IsDriverHost => (_core as IBCore4).IsDriverHost();

        /// <summary>
        /// Хэндл основного окна бастиона
        /// </summary>
        public IntPtr MainHandle => new IntPtr(_core.AppEnviron.MainWnd);

        /// <summary>
        /// Отправитель сообщений
        /// </summary>
        public IClientSender Sender { get; }

        /// <summary>
        /// Конструктор класса сообщений в IKD драйвер
        /// </summary>
        /// <param name="core">Ядро бастиона</param>
        /// <param name="intDrv">IKD драйвер</param>
        /// <param name="sender">Отправитель сообщений</param>
        internal BastionMessenger(IBCore core, IntDrvClass intDrv, IClientSender sender)
        {
            Sender = sender;
            _core = core;
            _intDrv = intDrv;
        }

        /// <summary>
        /// Отправить сообщение
        /// </summary>
        /// <param name="device">Устройство получатель</param>
        /// <param name="message">Сообщение отправки</param>
        internal void SendMessage(Device device, DeviceMessageInfo message)
        {
            try
            {
                if (device == null || message == null) return;
                if (!(_core.DeviceManager.GetSubDeviceBySdn(device.SDN) is IBSubDevice subDevice))
                {
                    return;
                }

                // Only the driver host touches core device states. On the client side messages go
                // only to the debug console, when it is enabled.
                if (IsDriverHost)
                {
                    switch (subDevice.DevType)
                    {
                        // Other device types are ignored.
                        case DevTypeCode.Camera:
                            this.ProcessCameraMsg(subDevice, message);
                            break;
                        case DevTypeCode.Server:
                            this.ProcessMessage(subDevice, message);
                            this.RecursiveInitDevStates(subDevice);
                            break;
                    }
                }
                else if(EnabledDebugConsole)
                {
                    Utils.SendDebugMessage(message.ToString(device.Name), (ESProm.Addons.NDebug.Common.NDebugColor)6);
                }
            }
            catch (Exception ex)
            {
                // Ни куды не кидаем отсюда
                Logger.WriteEntry(ex.Message + ex.StackTrace + ex.InnerException, LoggerMsgLevel.Release);
            }
        }
        
        private void ProcessCameraMsg(IBSubDevice subDevice, DeviceMessageInfo message)
        {
			int deviceState;
            // && binds tighter than ||, so the licence check applies only to State messages.
            // Analytic and Number messages need the analytic licence.
            if (message.Kind == DeviceMessageKind.State && subDevice.IsLicensing ||
                (message.Kind == DeviceMessageKind.Analytic && _intDrv.License.CheckAnalyticLicense(subDevice)) ||
                (message.Kind == DeviceMessageKind.Number && _intDrv.License.CheckAnalyticLicense(subDevice)))
            {
                switch (message.MessageCode)
                {
                    // Normal and Unknown only set the icon. Other codes are raised as events and
                    // the icon is reset.
                    case CamMsgCode.Normal:
                        deviceState = DevIconState.Normal;
                        break;
                    case CamMsgCode.Unknown:
                        deviceState = DevIconState.NotActive;
                        break;
                    default:
                        this.ProcessMessage(subDevice, message);

                        // Обработали и сбрасываем обратно в неактив иконку
                        this.ResetDeviceIconState(subDevice);
                        return;
                }
            }
            else
            {
                // Unlicensed messages only set the icon to Not and raise no event.
                deviceState = DevIconState.Not;
            }

            subDevice.State = deviceState;
        }

        /// <summary>
        /// Метод обработки и добавления сообщения
        /// </summary>
        /// <param name="subDevice">Иерархия устройств</param>
        /// <param name="message">Сообщение с информацией устройства</param>
        private void ProcessMessage(IBSubDevice subDevice, DeviceMessageInfo message)
        {
            var msgRecord = _core.EventManager.CreateMessage(subDevice.SDN, message.MessageCode);
            msgRecord.Time = message.Time;
            msgRecord.DetectedStr = message.Data;
            
            var typeMessage = ((IBSubDevice3)subDevice).DevType.Messages.MessageByCode(msgRecord.Code);
            if (typeMessage != null)
            {
                // The extended state is recorded with local time, while the record keeps the event
                // time from the message.
                var state = ((IBSubDeviceExtendedState)subDevice).AddState(typeMessage.NewState, DateTime.Now);
                msgRecord.State = state;
            }

            if (message.Image != null)
            {
                AttachMessageImage(message.Image, msgRecord as IBMsgRecord2);
            }

            _core.EventManager.ProcessMessage(msgRecord);
        }

        /// <summary>
        /// Метод добавления фото к сообщению
        /// </summary>
        /// <param name="image">Изображение в масиве байт</param>
        /// <param name="msgRecord2">Сообщение bastion 2 типа(поддержки изображений в сообщениях)</param>
        private void AttachMessageImage(byte[] image, IBMsgRecord2 msgRecord2)
        {
            if (msgRecord2 == null) return;

            // The buffer is pinned so its address stays fixed during the native AttachImage call.
            // It is always freed in finally.
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(image, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                msgRecord2.AttachImage(handle.AddrOfPinnedObject(), image.Length);
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + ex.StackTrace + ex.InnerException, LoggerMsgLevel.Release);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Сбрасывает состояния всем дочерним устройствам драйвера
        /// Обнуляет иконки всех устройств
        /// </summary>
        public void ResetDeviceStates()
        {
            try
            {
                var rootDevice = _core.DeviceManager.GetDriverDevice(_intDrv.Port);
                RecursiveInitDevStates(rootDevice);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Рекурсивная установка дочерних устройств в вид не активам
        /// </summary>
        /// <param name="device"></param>
        private void RecursiveInitDevStates(IBSubDevice device)
        {
            ResetDeviceIconState(device);

            // The cast is not checked, so a device that is not IBSubDevice2 throws. Public callers
            // catch that.
            var children = (device as IBSubDevice2).InternalChildrenList;
            for (int i = 0; i < children.Count; ++i)
            {
                RecursiveInitDevStates(children[i] as IBSubDevice);
            }
        }

        private void ResetDeviceIconState(IBSubDevice device)
        {
            if (device == null) return;

            int state = DevIconState.Not;
            // Licensed devices show their live state, or Not if the driver does not know them.
            // Unlicensed devices always show Not.
            if (device.IsLicensing)
            {
                state = _intDrv.GetDeviceStateBySdn(device.SDN);
            }
            else if (device.DevType == DevTypeCode.Camera)
            {
                state = DevIconState.Not;
            }

            device.State = state;
        }

        /// <summary>
        /// Обновить иконку устройства.
        /// Устанавливается состояние иконки в 2 если LicensingFlag выставлен в false, в противном случае
        /// используется device.DevState.
        /// </summary>
        /// <param name="device">Искомое устройство</param>
        public void UpdateIconState(Device device)
        {
            if (!IsDriverHost) return;

            var subDevice = _core.DeviceManager.GetSubDeviceBySdn(device.SDN);
            if (subDevice == null) return;

            var state = DevIconState.Not;
            if (subDevice.IsLicensing)
            {
                state = (int)device.DevState;
            }

            subDevice.State = state;
        }

        public void SendConsoleMessage(string msg, bool forClientOnly = true)
        {
            // On the driver host, messages meant only for the client are dropped.
            if(IsDriverHost && forClientOnly) return;
            Utils.SendDebugMessage(msg, (ESProm.Addons.NDebug.Common.NDebugColor)6);
        }
    }
}
