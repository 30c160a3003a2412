/*
 * Wraps a recorder device. Its connection settings live in the core device's parameter store under
 * each property's name, with defaults while unset, and cameras are added as its children.
 * UpdateModel copies an edited RegistratorInfoModel back into the device.
 */
using SecurOsModels;
using SecurOsModels.ConfigModels;
using ESProm.Bastion.IKDv2;
using Fors.Bastion.Com;

namespace SecurOs.Models
{
    public class RegistratorModel : DeviceModel
    {
        /// <summary>
        /// Kept only in memory; neither UpdateModel nor the parameter store touches it.
        /// </summary>
        public RegistratorState State { get; set; } = RegistratorState.Unknown;

        public RegistratorModel(IBSubDevice coreDevice, DeviceModel parent, IBCore2 core) : base(coreDevice, parent, core)
        {
            InternalType = InternalDevType.Registrator;
        }

        /// <summary>
        /// Each getter returns its default until a value is written; for example, Port reads 8888
        /// on a new device and the stored value afterwards. Renaming a property changes its key.
        /// </summary>
        public string Host
        {
            get => SpecificParams.ReadStr(nameof(Host), "127.0.0.1");
            set => SpecificParams.WriteStr(nameof(Host), value);
        }

        public string Login
        {
            get => SpecificParams.ReadStr(nameof(Login), string.Empty);
            set => SpecificParams.WriteStr(nameof(Login), value);
        }

        public int Port
        {
            get => SpecificParams.ReadInt(nameof(Port), 8888);
            set => SpecificParams.WriteInt(nameof(Port), value);
        }

        public int SocketPort
        {
            get => SpecificParams.ReadInt(nameof(SocketPort), 8080);
            set => SpecificParams.WriteInt(nameof(SocketPort), value);
        }

        public int HttpPort
        {
            get => SpecificParams.ReadInt(nameof(HttpPort), 81);
            set => SpecificParams.WriteInt(nameof(HttpPort), value);
        }

        public int RtspPort
        {
            get => SpecificParams.ReadInt(nameof(RtspPort), 554);
            set => SpecificParams.WriteInt(nameof(RtspPort), value);
        }

        public string Password
        {
            get => SpecificParams.ReadStr(nameof(Password), string.Empty);
            set => SpecificParams.WriteStr(nameof(Password), value);
        }

        protected override int GetTypeForNestedDevice()
        {
            // Matches the camera branch in DeviceModel.Create.
            return DevTypeCode.Camera;
        }

        public override void UpdateModel(DeviceInfoModel model)
        {
            base.UpdateModel(model);
            // A direct cast, so a different info model throws InvalidCastException rather than a
            // null reference. The info model's HostName feeds Host, and the base fields are
            // already set.
            var m = (RegistratorInfoModel)model;
            Host = m.HostName;
            Login = m.Login;
            Password = m.Password;
            Port = m.Port;
            RtspPort = m.RtspPort;
            HttpPort = m.HttpPort;
            SocketPort = m.SocketPort;            
        }
    }
}
