/*
 * A tree of devices built from DeviceModel objects, where each node shares one root driver
 * (IntDrvClass) and sends through that root's Messenger. The constructor can build child nodes
 * recursively through DeviceFactory. Raw registrator or camera states are turned into a
 * DeviceState according to the node's runtime type. SendBastionStateMsg looks up a message
 * descriptor for the raw state and sends it. Done, DoDone and Exit walk the children recursively,
 * so an override that calls the base method reaches the whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SecurOs.Common;
using SecurOs.Contracts;
using SecurOs.Messages;
using SecurOs.Messages.Messages.Commands;
using SecurOs.Models;
using SecurOs.Transport;
using SecurOsModels;

namespace SecurOs.Client
{
    /// <summary>
    /// The numeric values equal the DevIconState constants with the same names (1, 2, 4, 5, 34), so
    /// a DeviceState can be used as that code; no member has the value 3.
    /// </summary>
    public enum DeviceState
    {
        Normal = 1,
        Not = 2,
        Alarm = 4,
        Trouble = 5,
        Active = 34,
    }
    /// <summary>
    /// Базовый класс устройства
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="parent">Родительское устройство</param>
        /// <param name="root">Корневое устройство (драйвер)</param>
        /// <param name="createNestedDevice">Создавать ли дочерние устройства</param>
        public Device(DeviceModel model, Device parent, IntDrvClass root, bool createNestedDevice)
        {
            SDN = model.SDN;
            Parent = parent;
            Root = root;
            Name = model.Name;
            IsActive = model.IsActive;
            // Children are created only when the caller asks for them and the model has them.
            if (createNestedDevice && model.HasNestedDevice)
            {
                //дочерние устройства
                NestedDeviceList = new List<Device>(model.NestedDeviceList
                    .Select(x => DeviceFactory.Create(x, this, Root)));
            }
            else
            {
                // The list is left empty rather than null, so traversal code can iterate it
                // without building anything.
                NestedDeviceList = new List<Device>();
            }
        }

        /// <summary>
        /// Выбранно или нет устройство
        /// </summary>
        public bool IsActive { get; }

        /// <summary>
        /// Is null when Root is null, which is why callers reach it through ?. calls.
        /// </summary>
        internal BastionMessenger Messenger => Root?.Messenger;

        internal IntDrvClass Root { get; private set; }

        public string Name { get; }

        public int SDN { get; }

        public Device Parent { get; }

        public List<Device> NestedDeviceList { get; private set; }

        public DeviceState DevState { get; private set; }

        public virtual void Initialize()
        {
            DevState = DeviceState.Not;
        }

        /// <summary>
        /// Конвертирует состояние <paramref name="state"/> в состояние <see cref="DevState"/> 
        /// </summary>
        /// <param name="state"></param>
        private DeviceState ConvertDeviceState(object state)
        {
            // The IServer test comes before the Camera test, so a type that is both uses the
            // registrator mapping. The cast unboxes state, so state must hold a RegistratorState
            // value.
            if (this is IServer)
            {
                switch ((RegistratorState)state)
                {
                    case RegistratorState.Connected:
                        return DeviceState.Normal;
                    case RegistratorState.Unknown:
                        return DeviceState.Trouble;
                    case RegistratorState.Online:
                        return DeviceState.Active;
                    case RegistratorState.Trouble:
                        return DeviceState.Trouble;
                    case RegistratorState.CheckingVideoLost:
                        return DeviceState.Trouble;
                    case RegistratorState.VideoLost:
                        return DeviceState.Trouble;
                    case RegistratorState.Disconnected:
                        return DeviceState.Trouble;
                }
            }
            else if (this is Camera)
            {
                // Here state must hold a CameraState value; Motion is the only case that gives
                // Alarm.
                switch ((CameraState)state)
                {
                    case CameraState.Normal:
                        return DeviceState.Normal;
                    case CameraState.Motion:
                        return DeviceState.Alarm;
                    case CameraState.VideoLost:
                        return DeviceState.Trouble;
                    case CameraState.VideoRestore:
                        return DeviceState.Normal;
                    case CameraState.Unknown:
                        return DeviceState.Not;
                }
            }

            // Reached by any state value not listed above, for example
            // RegistratorState.RegistratedWork, and by devices that are neither IServer nor
            // Camera.
            return DeviceState.Not;
        }

        protected void SetDeviceState(object state)
        {
            DevState = ConvertDeviceState(state);
        }

        /// <summary>
        /// If the lookup finds no descriptor for this device and state, nothing is sent.
        /// </summary>
        protected void SendBastionStateMsg(object state, DateTime time)
        {
            var msgInfo = DeviceMessageInfoList.GetMsgFor(this, state);
            if (msgInfo == null)
            {
                return;
            }

            // Stamps the time on the descriptor returned by the lookup before sending it; when
            // there is no Messenger the message is dropped quietly.
            msgInfo.Time = time;
            Messenger?.SendMessage(this, msgInfo);
        }

        /// <summary>
        /// Освобождает все вложенные устройства
        /// </summary>
        public virtual void Done()
        {
            // Calls Done on every non-null child, so overrides that call base.Done release the
            // subtree in depth-first order.
            if (NestedDeviceList != null && NestedDeviceList.Count > 0)
            {
                foreach (var nested in NestedDeviceList)
                {
                    nested?.Done();
                }
            }
        }

        /// <summary>
        /// Освобождает все вложенные устройства
        /// </summary>
        public virtual void DoDone()
        {
            // Same recursive walk as Done, but it calls DoDone on each child.
            NestedDeviceList?.ForEach(x => x?.DoDone());
        }
        
        /// <summary>
        /// Освобождает только вложенные драйвер
        /// </summary>
        public virtual void Exit()
        {
            // Propagates Exit to every non-null child; an empty list returns at once.
            if (NestedDeviceList == null || NestedDeviceList.Count <= 0)
            {
                return;
            }

            foreach (var dev in NestedDeviceList)
            {
                dev?.Exit();
            }
        }

        /// <summary>
        /// Для драйвера модулей определяет идентификатор лицензии - 
        /// переопределяется в наследниках в соотв. с документацией по интеграции
        /// </summary>
        /// <returns></returns>
        public virtual uint GetLicenseId()
        {
            // The base value is 0; subclasses return their own identifier.
            return 0;
        }
    }
}
