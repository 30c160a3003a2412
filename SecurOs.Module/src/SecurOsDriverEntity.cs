using System;
using System.Collections.Generic;
using System.Linq;
using SecurOs.Module.Logics;
using Universal.BaseTypes.Common;
using Universal.BaseTypes.Enums;
using Universal.Common;
using Universal.Common.Base;
using Universal.Common.ChannelScreens;


namespace SecurOs.Module
{
    /// <summary>
    /// Driver entry point for SecurOS cameras; one shared instance holds every camera created for
    /// this driver in Camers, keyed by recorder IP.
    /// </summary>
    public class SecurOsDriverEntity : IDriverEntityCamType
    {
	    public void Dispose()
	    {
		    // Each camera is removed from the map before it is disposed, so the map never holds a
		    // disposed camera.
		    foreach (var cam in Camers.GetValues())
		    {
				Camers.Remove(cam.RegistratorIP);
				cam.Dispose();
		    }
	    }

        /// <summary>
        /// Called when a recorder reconnects; restarts live streams only for this recorder's
        /// cameras that are open in the polyscreen.
        /// </summary>
        public void OnServerConnect(Dictionary<string, object> connectParams)
        {
	        // Throws if connectParams has no "RegistratorIP" entry or that entry is not a string.
	        string ip = (string)connectParams["RegistratorIP"];
	        // Ordinal comparison, so an IP differing only in case or formatting does not match.
	        var cams = Camers.GetValues().Where(c => c.RegistratorIP.CompareTo(ip) == 0).ToList();
	        // With no cameras on this recorder, nothing is restarted.
	        if (cams?.Count > 0)
	        {
		        foreach (var cam in cams)
		        {
			        // Проверяем, открыта ли эта камера в полиэкране
			        if (_context.Polyscreen.ContainsCam(cam.CameraIndex, ip))
			        {
				        // Запускаем rtp для каждой найденной камеры
				        // The channel is this recorder's when its stream URL names the recorder's host.
				        _context.ChannelService.ChannelsScreens.GetValues()
					        .FirstOrDefault(chs => chs.CI.CameraIndex == cam.CameraIndex && chs.LiveStreamInfo?.Url != null
					                               && string.Equals(new Uri(chs.LiveStreamInfo.Url).Host, ip, StringComparison.OrdinalIgnoreCase))?.Start();
			        }
		        }
	        }
        }

        /// <summary>
	    /// Метод для создания нового объекта камеры
	    /// </summary>
	    /// <param name="info">Данные камеры</param>
	    public ICamera CreateCamera(DeviceInfo info)
	    {
		    // Every call builds a new camera bound to the context that Init stored.
		    return new Camera(info, _context);
	    }

	    /// <summary>
	    /// Метод для создания нового объекта архива
	    /// </summary>
	    public IDriverArchiveAgent CreateAgent()
	    {
		    // Each archive view gets its own agent, because the agent keeps per-playback timing
		    // state in its fields.
		    return new SecurOsArchiveAgent();
	    }

	    /// <summary>
	    /// Метод возвращает true, если драйвер поддерживает паузу или плеер останавливает поток
	    /// </summary>
	    public bool ArchivePauseSupported()
	    {
		    // With false, pausing is left to the OnPause and OnPauseResume handlers in the archive
		    // agent.
		    return false;
	    }

	    /// <summary>
	    /// Метод для вычисления протокола канала
	    /// </summary>
	    public TransportType Transport => TransportType.RTSP;

	    /// <summary>
	    /// Метод возвращает true, если в драйвере есть драйвер-центр
	    /// </summary>
	    public bool SupportDriverHost => false;

	    /// <summary>
	    /// Метод для дополнения имени транспорта
	    /// </summary>
	    public string GetTransportName(bool isDriverHost)
	    {
		    // With a driver host this returns null, otherwise an empty suffix, so callers must
		    // handle both.
		    return isDriverHost ? null : "";
	    }

        /// <summary>
		/// Метод для создания нового объекта реалтайм канала
		/// </summary>
		/// <param name="ci">Объект данных канала камеры</param>
		/// <param name="channelIndex">Индекс потока</param>
        public BaseChannelScreen CreateChannelScreen(IChannelInfo ci, int channelIndex)
        {
	        // Init must run first, or _context is null here.
	        return new SecurOsChannelScreen(ci, channelIndex, _context.DecoderAdapter);
        }

	    /// <summary>
	    /// Метод для вычисления драйвера
	    /// </summary>
	    public DriverType Driver => DriverType.SecurOs;

	    /// <summary>
	    /// Метод для инициализации драйвера. Вызывается при создании объекта
	    /// </summary>
	    /// <param name="context">Клиентский контекст</param>
	    public void Init(IClientContext context)
	    {
		    _context = context;
	    }

		/// <summary>
		/// Only RTSP archive viewing is offered.
		/// </summary>
		private static readonly List<ArchiveSupported> ArchiveSupportsList = new List<ArchiveSupported> { ArchiveSupported.RtspArchViewer };

		public IEnumerable<ArchiveSupported> GetArchiveViewSupported()
	    {
		    return ArchiveSupportsList;
	    }

		private IClientContext _context;

	    public EntityMap<string, ICamera> Camers { get; } = new EntityMap<string, ICamera>();

	    /// <summary>
	    /// Streams go over RTP, so the client must set up an RTP profile.
	    /// </summary>
	    public bool NeedRtpProfile => true;
    }
}
