/*
 * Runs the SecurOs module against the test class itself, which acts as client context, polyscreen,
 * channel service and decoder adapter. The constructor resolves the entity from the Autofac
 * Registration module and calls Init with this object. Because xUnit builds a new instance per
 * test, each test starts with an empty camera map. Open adds a camera and a channel screen whose
 * Channel records stream calls into the shared _calls list, and can mark the camera as shown in
 * the polyscreen. The tests then assert the exact order of those calls after starting, stopping,
 * reconnecting, disposing or driving the archive agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using SecurOs.Module;
using SecurOs.Module.Logics;
using Universal.BaseTypes.Common;
using Universal.Common;
using Universal.Common.Base;
using Universal.Common.ChannelScreens;
using Xunit;

namespace SecurOs.Tests
{
    /// <summary>
    /// The module (001) as the video client joins it, on a recording client context.
    /// </summary>
    public class ModuleTests : IClientContext, IPolyscreen, IChannelService, IDecoderAdapter
    {
        /// <summary>
        /// Holds every stream and decoder call in order. The list is shared with each Channel so an
        /// assertion can check the whole sequence.
        /// </summary>
        private readonly List<string> _calls = new List<string>();
        /// <summary>
        /// Holds the pairs of camera index and registrator IP that ContainsCam reports as present
        /// in the polyscreen.
        /// </summary>
        private readonly HashSet<Tuple<int, string>> _open = new HashSet<Tuple<int, string>>();
        private readonly IDriverEntityCamType _entity;

        public ModuleTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new Registration());
            // Init hands this object to the entity as its client context.
            _entity = builder.Build().Resolve<IDriverEntityCamType>();
            _entity.Init(this);
        }

        public IPolyscreen Polyscreen => this;
        public IChannelService ChannelService => this;
        public IDecoderAdapter DecoderAdapter => this;
        /// <summary>
        /// Channel screens keyed by channel number, filled by Open.
        /// </summary>
        public EntityMap<int, BaseChannelScreen> ChannelsScreens { get; } = new EntityMap<int, BaseChannelScreen>();
        public bool ContainsCam(int cameraIndex, string registratorIp) => _open.Contains(Tuple.Create(cameraIndex, registratorIp));
        /// <summary>
        /// Records the decoder stop so a test can check that it comes before the stream close.
        /// </summary>
        public void StopDecoder(int streamIndex) => _calls.Add($"decoder stop {streamIndex}");

        /// <summary>
        /// Stream control that only records each call with its URL or stream index and reports a
        /// successful start.
        /// </summary>
        private class Channel : IChannelInfo
        {
            private readonly List<string> _calls;
            public Channel(int cameraIndex, List<string> calls) { CameraIndex = cameraIndex; _calls = calls; }
            public int CameraIndex { get; }
            public bool RtpStreamStart(string url, int streamIndex) { _calls.Add($"start {url} {streamIndex}"); return true; }
            public void RtpStreamClose(int streamIndex) => _calls.Add($"close {streamIndex}");
            public void RtpStreamPause(int streamIndex) => _calls.Add($"pause {streamIndex}");
            public void RtpStreamPlay(int streamIndex) => _calls.Add($"play {streamIndex}");
        }

        private BaseChannelScreen Open(string ip, int cameraIndex, int channel, bool inPolyscreen)
        {
            _entity.Camers.Add(ip, _entity.CreateCamera(new DeviceInfo { RegistratorIP = ip, CameraIndex = cameraIndex }));
            var screen = _entity.CreateChannelScreen(new Channel(cameraIndex, _calls), channel);
            screen.LiveStreamInfo = new StreamInfo { Url = $"rtsp://{ip}/live/{cameraIndex}" };
            ChannelsScreens.Add(channel, screen);
            if (inPolyscreen) _open.Add(Tuple.Create(cameraIndex, ip));
            return screen;
        }

        [Fact]
        public void RegistrationSharesOneEntityUnderAllItsInterfaces()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new Registration());
            var container = builder.Build();
            var entity = container.Resolve<IDriverEntityCamType>();
            Assert.IsType<SecurOsDriverEntity>(entity);
            // Resolving twice must give the same instance, so the registration is one shared
            // entity.
            Assert.Same(entity, container.Resolve<IDriverEntityCamType>());
        }

        [Fact]
        public void LiveChannelStartsItsStreamAndStopsDecoderBeforeClosing()
        {
            var screen = Open("10.1.1.1", 4, 7, true);
            Assert.True(screen.Start());
            screen.Stop();
            // The stream index passed to the channel is the channel number 7, and the decoder is
            // stopped before the stream closes.
            Assert.Equal(new[] { "start rtsp://10.1.1.1/live/4 7", "decoder stop 7", "close 7" }, _calls);
        }

        [Fact]
        public void ServerConnectRestartsOnlyThatServersCamerasInThePolyscreen()
        {
            Open("10.1.1.2", 1, 4, true);
            Open("10.1.1.1", 1, 1, true);
            Open("10.1.1.1", 2, 2, false);
            Open("10.1.1.2", 3, 3, true);
            _entity.OnServerConnect(new Dictionary<string, object> { ["RegistratorIP"] = "10.1.1.1" });
            Assert.Equal(new[] { "start rtsp://10.1.1.1/live/1 1" }, _calls);
        }

        [Fact]
        public void DisposeEmptiesTheCameraMap()
        {
            Open("10.1.1.1", 1, 1, true).Start();
            Open("10.1.1.2", 2, 2, true);
            _entity.Dispose();
            // Dispose must clear the camera map and close the stream of the one started screen, on
            // channel 1.
            Assert.Empty(_entity.Camers.GetValues());
            Assert.Contains("close 1", _calls);
        }

        private class Render : IRenderControl
        {
            public ArhiveChannelScreen ArchChannel { get; set; }
        }

        [Fact]
        public void ArchivePositionJumpsOverAGapAndRefreshesIntervalsAtMostEvery2Seconds()
        {
            var day = DateTime.Today;
            // The archive screen is built on the live screen of channel 1, and its archive URL is
            // started below with stream index 1.
            var archive = new ArhiveChannelScreen(Open("10.1.1.1", 1, 1, false), 1) { ArchiveStreamInfo = new StreamInfo { Url = "rtsp://10.1.1.1/archive/1" } };
            var requests = new List<DateTime>();
            // Each intervals request is captured together with the time it asks for.
            archive.IntervalsRequested = requests.Add;
            var render = new Render { ArchChannel = archive };
            var agent = _entity.CreateAgent();

            // Starting the archive requests intervals once, for the start time.
            agent.OnStartArchive(render, day.AddHours(1), false);
            Assert.Equal(new[] { day.AddHours(1) }, requests);
            Assert.True(agent.ArchiveStreamStart(archive, 1, 1));
            Assert.Contains("start rtsp://10.1.1.1/archive/1 1", _calls);

            // Intervals not yet known: a refresh only after 2 s have passed since the last one.
            var start = day.AddHours(1);
            // Right after that request, with no intervals known, a position update adds no
            // request, because 2 s have not passed.
            agent.PositionCompute(render, 0, start, ref start);
            Assert.Single(requests);

            archive.TimeIntearvals.Set(day, new[]
            {
                new TimeInterval { StartTime = day.AddHours(1), EndTime = day.AddHours(1).AddMinutes(10) },
                new TimeInterval { StartTime = day.AddHours(2), EndTime = day.AddHours(3) }
            });
            start = day.AddHours(1).AddMinutes(30);
            // 1:30 falls in the gap between the intervals 1:00-1:10 and 2:00-3:00. So start is
            // moved to 2:00, and the returned position lies within 5 s of it.
            var position = agent.PositionCompute(render, 0, start, ref start);
            Assert.Equal(day.AddHours(2), start);
            Assert.True(position >= day.AddHours(2) && position < day.AddHours(2).AddSeconds(5));

            start = day.AddHours(2).AddMinutes(5);
            // 2:05 lies inside the second interval, so start is left unchanged.
            var inside = agent.PositionCompute(render, 0, start, ref start);
            Assert.Equal(day.AddHours(2).AddMinutes(5), start);

            agent.OnPause(render);
            agent.OnPauseResume(render);
            // Pause and resume must reach the archive channel's stream 1 as the last two calls.
            Assert.Equal(new[] { "pause 1", "play 1" }, _calls.Skip(_calls.Count - 2));
        }
    }
}
