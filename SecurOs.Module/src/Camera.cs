using System;
using System.Linq;
using Universal.Common;

namespace SecurOs.Module
{
    /// <summary>
    /// Камера SecurOS в клиенте: сервер и вход камеры, каналы которой она закрывает при освобождении
    /// </summary>
    public class Camera : ICamera
    {
        private readonly IClientContext _context;

        public Camera(DeviceInfo info, IClientContext context)
        {
            _context = context;
            RegistratorIP = info.RegistratorIP;
            CameraIndex = info.CameraIndex;
        }

        public string RegistratorIP { get; }

        public int CameraIndex { get; }

        public void Dispose()
        {
            // The live channels of this camera stop with it; a channel's stream URL names its recorder's host.
            foreach (var screen in _context.ChannelService.ChannelsScreens.GetValues()
                         .Where(x => x.CI.CameraIndex == CameraIndex && x.Started
                                     && string.Equals(new Uri(x.LiveStreamInfo.Url).Host, RegistratorIP, StringComparison.OrdinalIgnoreCase)))
            {
                screen.Stop();
            }
        }
    }
}
