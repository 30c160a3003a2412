/*
 * DVR node whose children are cameras, plus DvrConnectionInfo, which carries the cameras,
 * connection flag and state that the SDK reports for a DVR. The constructor requires a
 * RegistratorInfoModel, copies its connection fields and builds child models from its nested
 * infos. A newly added camera gets the first free input number and a unique "Камера N" name if it
 * has none, then an analytic license; failures are logged, not rethrown. The GuiCamInfo overload
 * lets a camera reported by the DVR be added with its own input and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SecurOsModels;
using SecurOsModels.ConfigModels;
using SecurOsGuiHost;

namespace SecurOsGuiHost.Config.Models
{
    public class DvrConnectionInfo
    {
        public IEnumerable<GuiCamInfo> CamsInfo { get; set; }
        public bool Connected { get; set; }
        public RegistratorState State { get; set; }
    }

    public class DvrModel : DeviceModel
    {
        /// <summary>
        /// Starts as Unknown; the constructor does not read state from the info.
        /// </summary>
        public RegistratorState State { get; set; } = RegistratorState.Unknown;

        public DvrModel(DeviceInfoModel model, IClientProxySdk clientSdk) : base(model, clientSdk)
        {
            RegistratorInfoModel regDevice = (RegistratorInfoModel)model;
            Host = regDevice.HostName;
            Port = regDevice.Port;
            HttpPort = regDevice.HttpPort;
            Password = regDevice.Password;
            Login = regDevice.Login;
            RtspPort = regDevice.RtspPort;
            SocketPort = regDevice.SocketPort;

            for (int i = 0; i < regDevice.Nested?.Count; i++)
            {
                _nestedDeviceList.Add(DeviceModelFactory.Create(regDevice.Nested[i], clientSdk));
            }
        }

        public string Host { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public int HttpPort { get; set; }
        public int RtspPort { get; set; }
        public int SocketPort { get; set; }

        public DvrConnectionInfo GetDvrInfo()
        {
            // Blocks on the SDK with no way to cancel.
            return Sdk.GetRegistratorInfo(this, System.Threading.CancellationToken.None);
        }

        protected override void PrepareNewNestedDeviceModel(DeviceModel deviceModel)
        {
            base.PrepareNewNestedDeviceModel(deviceModel);
            // The as-cast yields null for a non-camera child; GetCameraInput then throws, the log
            // catches it, and naming and licensing are skipped.
            var cameraModel = deviceModel as CameraModel;

            try
            {
                GetCameraInput(cameraModel);
                GetNameNestedDevice(cameraModel);
                cameraModel.AddAnalyticLicense();
            }
            catch (Exception e)
            {
                Logger.WriteEntry($"{e.Message}\n{e.StackTrace}\n{e.InnerException}", LoggerMsgLevel.Release);
            }
        }

        protected override int GetTypeCodeForNestedDevice()
        {
            return (int)Icons.DevType.Camera;
        }

        public override InternalDevType GetInternalDevType()
        {
            return InternalDevType.Registrator;
        }

        private static int START_CAM_INPUT = 1;

        /// <summary>
        /// Inputs above 1 are kept as given; an input of 1 or less is replaced by the lowest number
        /// no sibling uses, e.g. siblings on 1, 2 and 4 give 3.
        /// </summary>
        private void GetCameraInput(CameraModel model)
        {
            int i = START_CAM_INPUT;

            if (model.Input > START_CAM_INPUT)
            {
                return;
            }

            while (true)
            {
                // Cast throws InvalidCastException if any existing child is not a CameraModel.
                if (NestedDeviceList
                    .Cast<CameraModel>()
                    .All(x => x.Input != i))
                {
                    model.Input = i;
                    return;
                }

                ++i;
            }
        }

        private void GetNameNestedDevice(CameraModel model)
        {
            if (model == null)
            {
                return;
            }

            // A name already set, such as one from GuiCamInfo, is kept.
            if (!string.IsNullOrEmpty(model.Name))
            {
                return;
            }

            var count = 1;
            var tempName = $"Камера {count}";
            // Same case-insensitive search as for DVR names, e.g. "Камера 1" taken gives "Камера
            // 2".
            if (!HasNestedDevice) model.Name = tempName;
            else while (true)
            {
                if (NestedDeviceList
                    .All(x => !string.Equals(x.Name, tempName, StringComparison.OrdinalIgnoreCase)))
                {
                    model.Name = tempName;
                    return;
                }

                tempName = $"Камера {++count}";
            }
        }

        public DeviceModel AddNestedDevice(GuiCamInfo guiCamInfo, InternalDevType nestedDevType)
        {
            var nestedCoreDevice = DeviceInfoFactory.Create(GetTypeCodeForNestedDevice(), nestedDevType);

            (nestedCoreDevice as CameraInfoModel).Input = guiCamInfo.Input;
            nestedCoreDevice.Name = guiCamInfo.Name;

            // Passing the built info skips the factory step in the base AddNestedDevice.
            return AddNestedDevice(nestedDevType, nestedCoreDevice);
        }

    }
}
