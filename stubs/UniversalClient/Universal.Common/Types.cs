// Stand-in for the video client's types that a driver module uses: only the members the module and the
// stand-in client call. A channel prints what it does with its RTP streams.
using System;
using System.Collections.Generic;
using System.Linq;
using Universal.BaseTypes.Common;
using Universal.BaseTypes.Enums;
using Universal.Common.Base;
using Universal.Common.ChannelScreens;

namespace Universal.BaseTypes.Enums
{
    public enum TransportType { RTSP }

    public enum DriverType { SecurOs }

    public enum ArchiveSupported { RtspArchViewer }
}

namespace Universal.BaseTypes.Common
{
    /// <summary>A video stream of a window.</summary>
    public class StreamInfo
    {
        public string Url { get; set; }
    }
}

namespace Universal.Common.Base
{
    /// <summary>A map in which one key may hold several entities.</summary>
    public class EntityMap<TKey, TValue>
    {
        private readonly List<KeyValuePair<TKey, TValue>> _items = new List<KeyValuePair<TKey, TValue>>();

        public void Add(TKey key, TValue value)
        {
            lock (_items) _items.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public void Remove(TKey key)
        {
            lock (_items) _items.RemoveAll(x => Equals(x.Key, key));
        }

        public List<TValue> GetValues()
        {
            lock (_items) return _items.Select(x => x.Value).ToList();
        }
    }
}

namespace Universal.Common
{
    /// <summary>A window's video channel: it owns the RTP streams.</summary>
    public interface IChannelInfo
    {
        int CameraIndex { get; }
        bool RtpStreamStart(string url, int streamIndex);
        void RtpStreamClose(int streamIndex);
        void RtpStreamPause(int streamIndex);
        void RtpStreamPlay(int streamIndex);
    }

    public interface IDecoderAdapter
    {
        void StopDecoder(int streamIndex);
    }

    public interface IPolyscreen
    {
        bool ContainsCam(int cameraIndex, string registratorIp);
    }

    public interface IChannelService
    {
        EntityMap<int, BaseChannelScreen> ChannelsScreens { get; }
    }

    public interface IClientContext
    {
        IPolyscreen Polyscreen { get; }
        IChannelService ChannelService { get; }
        IDecoderAdapter DecoderAdapter { get; }
    }

    /// <summary>The window that renders an archive channel.</summary>
    public interface IRenderControl
    {
        ArhiveChannelScreen ArchChannel { get; }
    }

    public interface ICamera : IDisposable
    {
        string RegistratorIP { get; }
        int CameraIndex { get; }
    }

    /// <summary>The camera a window command names.</summary>
    public class DeviceInfo
    {
        public string RegistratorIP { get; set; }
        public int CameraIndex { get; set; }
        public string Name { get; set; }
    }

    public interface IDriverArchiveAgent
    {
        DateTime PositionCompute(IRenderControl render, long dtFrame, DateTime currentPosition, ref DateTime startTime);
        void OnStartArchiveInPolyscreen(IRenderControl render);
        void OnStartArchive(IRenderControl render, DateTime start, bool streamRestart);
        void OnPause(IRenderControl render);
        void OnPauseResume(IRenderControl render);
        bool ArchiveStreamStart(ArhiveChannelScreen archChs, int streamInx, int channelInx);
    }

    /// <summary>A driver module as the client loads it.</summary>
    public interface IDriverEntityCamType : IDisposable
    {
        void Init(IClientContext context);
        ICamera CreateCamera(DeviceInfo info);
        IDriverArchiveAgent CreateAgent();
        BaseChannelScreen CreateChannelScreen(IChannelInfo ci, int channelIndex);
        void OnServerConnect(Dictionary<string, object> connectParams);
        EntityMap<string, ICamera> Camers { get; }
    }
}

namespace Universal.Common.ChannelScreens
{
    /// <summary>A live channel of the polyscreen: Start runs LiveStreamStart, Stop runs StreamStop.</summary>
    public abstract class BaseChannelScreen
    {
        protected BaseChannelScreen(IChannelInfo ci, int channelIndex)
        {
            CI = ci;
            ChannelIndex = channelIndex;
            rt_stream = channelIndex;
        }

        public IChannelInfo CI { get; }
        public int ChannelIndex { get; }
        public StreamInfo LiveStreamInfo { get; set; }
        public bool Started { get; private set; }
        protected int rt_stream;

        public bool Start()
        {
            Started = LiveStreamStart();
            return Started;
        }

        public void Stop()
        {
            StreamStop();
            Started = false;
        }

        protected abstract bool LiveStreamStart();
        protected abstract void StreamStop();
        protected abstract bool GetState(out byte state);
        public virtual bool SubStreamEnough(int left, int top, int width, int height) => false;
    }

    /// <summary>Recorded intervals of a camera.</summary>
    public class TimeInterval
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class TimeIntervals
    {
        private readonly List<TimeInterval> _items = new List<TimeInterval>();
        private readonly HashSet<DateTime> _days = new HashSet<DateTime>();

        public void Set(DateTime day, IEnumerable<TimeInterval> intervals)
        {
            lock (_items)
            {
                _items.RemoveAll(x => x.StartTime.Date == day.Date);
                _items.AddRange(intervals);
                _items.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
                _days.Add(day.Date);
            }
        }

        public bool Contains(DateTime time)
        {
            lock (_items) return _items.Any(x => x.StartTime <= time && time < x.EndTime);
        }

        public bool HaveIntervalsForDay(DateTime time)
        {
            lock (_items) return _days.Contains(time.Date);
        }

        public TimeInterval NextInterval(DateTime time)
        {
            lock (_items) return _items.FirstOrDefault(x => x.StartTime > time);
        }
    }

    /// <summary>An archive channel: its intervals are asked of the driver through the handlers the client sets.</summary>
    public class ArhiveChannelScreen
    {
        public ArhiveChannelScreen(BaseChannelScreen realTimeChannel, int streamIndex)
        {
            RealTimeChannel = realTimeChannel;
            stream_inx = streamIndex;
        }

        public BaseChannelScreen RealTimeChannel { get; }
        public int stream_inx;
        public StreamInfo ArchiveStreamInfo { get; set; }
        public TimeIntervals TimeIntearvals { get; } = new TimeIntervals();
        public Action<DateTime> IntervalsRequested { get; set; }
        public Action<DateTime> StreamRestartRequested { get; set; }

        public void UpdateTimeIntervals(DateTime day) => IntervalsRequested?.Invoke(day);

        public void QueryArchiveStreamRestart(DateTime start) => StreamRestartRequested?.Invoke(start);
    }
}
