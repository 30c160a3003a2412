// Stand-in for the video client process. It serves the pipe that its argument names (-Normal:
// UniversalClient.Pipe, -DriverHost: UniversalClientHost.Pipe), prints every command the driver sends,
// answers each command that waits for an answer, and hands the window and connect commands to the driver
// module SecurOs.Module, loaded through its Autofac module. It reads commands only from the file that
// UNIVERSAL_CLIENT_INPUT names, never from stdin. These go to the driver:
//   live-close IP INPUT REMEMBER X Y WIDTH HEIGHT
//   archive-close IP INPUT REMEMBER TIME X Y WIDTH HEIGHT     (TIME as yyyy-MM-ddTHH:mm:ss)
//   restart-live IP INPUT
//   restart-archive IP INPUT TIME
// These work on the newest archive window of that camera through its archive agent:
//   archive-pause IP INPUT     OnPause
//   archive-play IP INPUT      OnPauseResume
//   archive-frame IP INPUT     PositionCompute for the window's position; prints position yyyy-MM-dd HH:mm:ss
// What it prints also goes to the file that UNIVERSAL_CLIENT_LOG names. It ends when the driver leaves the pipe.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Autofac;
using SecurOs.Messages.Messages;
using SecurOs.Messages.Messages.Commands;
using SecurOs.Messages.Messages.MessageCore;
using Universal.BaseTypes.Common;
using Universal.Common;
using Universal.Common.Base;
using Universal.Common.ChannelScreens;

namespace UniversalClient
{
    public static class Program
    {
        private static readonly object OutputLock = new object();
        private static readonly string LogPath = Environment.GetEnvironmentVariable("UNIVERSAL_CLIENT_LOG");
        private static NamedPipeServerStream _pipe;
        private static int _nextId;
        private static ClientContext _context;
        private static IDriverEntityCamType _entity;
        private static readonly List<ArchiveWindow> ArchiveWindows = new List<ArchiveWindow>();

        public static int Main(string[] args)
        {
            var pipeName = args.Contains("-DriverHost") ? "UniversalClientHost.Pipe" : "UniversalClient.Pipe";
            var builder = new ContainerBuilder();
            builder.RegisterAssemblyModules(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SecurOs.Module.dll")));
            var container = builder.Build();
            _entity = container.Resolve<IDriverEntityCamType>();
            _context = new ClientContext();
            _entity.Init(_context);

            _pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            Print($"serving {pipeName} pid {System.Diagnostics.Process.GetCurrentProcess().Id}");
            new Thread(ReadCommands) { IsBackground = true }.Start();
            _pipe.WaitForConnection();
            Print("driver connected");
            try
            {
                while (true)
                    Handle(MessageHelper.GetMessageCore(Encoding.UTF8.GetString(ReadFrame())));
            }
            catch (EndOfStreamException)
            {
                Print("driver disconnected");
            }
            _entity.Dispose();
            // Mono may hold a returned process for half a minute on an idle pool thread; the client ends now.
            Environment.Exit(0);
            return 0;
        }

        public static void Print(string text)
        {
            lock (OutputLock)
            {
                Console.WriteLine(text);
                if (!string.IsNullOrEmpty(LogPath)) File.AppendAllText(LogPath, text + Environment.NewLine);
            }
        }

        private static byte[] ReadFrame()
        {
            var header = ReadExactly(8);
            if (BitConverter.ToInt32(header, 0) != 0) throw new InvalidDataException("bad frame header");
            return ReadExactly(BitConverter.ToInt32(header, 4));
        }

        private static byte[] ReadExactly(int size)
        {
            var buffer = new byte[size];
            for (var read = 0; read < size;)
            {
                var count = _pipe.Read(buffer, read, size - read);
                if (count == 0) throw new EndOfStreamException();
                read += count;
            }
            return buffer;
        }

        private static void Send(string commandName, CommandParamsDictionary<string, object> parameters, uint requestId = uint.MaxValue)
        {
            var body = Encoding.UTF8.GetBytes(new MessageCore
            {
                ID = (uint)Interlocked.Increment(ref _nextId), GUID = Guid.NewGuid(), RequestID = requestId,
                CommandName = commandName, CommandParams = parameters
            }.ToString());
            var frame = new byte[8 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 4);
            body.CopyTo(frame, 8);
            lock (_pipe)
            {
                _pipe.Write(frame, 0, frame.Length);
                _pipe.Flush();
            }
            Print("sent " + commandName);
        }

        private static T Param<T>(MessageCore message, string name)
        {
            message.CommandParams.TryGetValue(name, out var value);
            return value == null ? default(T) : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }

        private static void Handle(MessageCore message)
        {
            Print("received " + message.CommandName + " " + string.Join(" ", message.CommandParams
                .Where(x => x.Value != null && x.Key != "Password").Select(x => $"{x.Key}={Convert.ToString(x.Value, CultureInfo.InvariantCulture)}")));
            var ip = Param<string>(message, "RegistratorIP");
            var cameraIndex = Param<int>(message, "CameraIndex");
            switch (message.CommandName)
            {
                case nameof(CommandsType.ViewWindowVideo):
                    OpenLive(ip, cameraIndex, Param<string>(message, "CameraName"), Param<string>(message, "LiveUrl"));
                    break;
                case nameof(CommandsType.ViewWindowArhiveVideo):
                    OpenArchive(ip, cameraIndex, Param<string>(message, "ArchiveUrl"), Param<DateTime>(message, "StartDate"));
                    break;
                case nameof(CommandsType.Connect):
                    _entity.OnServerConnect(message.CommandParams);
                    break;
                case nameof(CommandsType.SetArchiveIntervals):
                    SetIntervals(ip, cameraIndex, Param<string>(message, "ArchiveIntervalsList"));
                    break;
                case nameof(CommandsType.CloseAllDriverWindows):
                    CloseAll();
                    break;
            }
            if (Param<int>(message, "TypeAnswer") == (int)MsgTypeAnswer.IsAnswer)
                Send(nameof(CommandsType.ResponseCommand), new CommandParamsDictionary<string, object>
                {
                    { "TypeAnswer", (int)MsgTypeAnswer.IsAnswer }, { "RegistratorIP", ip }, { "Result", true }
                }, message.ID);
        }

        private static BaseChannelScreen OpenChannel(string ip, int cameraIndex, string name, string url)
        {
            var camera = _entity.CreateCamera(new DeviceInfo { RegistratorIP = ip, CameraIndex = cameraIndex, Name = name });
            _entity.Camers.Add(ip, camera);
            var channelIndex = _context.NextChannelIndex();
            var screen = _entity.CreateChannelScreen(new ChannelInfo(cameraIndex), channelIndex);
            screen.LiveStreamInfo = new StreamInfo { Url = url };
            _context.ChannelService.ChannelsScreens.Add(channelIndex, screen);
            return screen;
        }

        private static void OpenLive(string ip, int cameraIndex, string name, string url)
        {
            var screen = OpenChannel(ip, cameraIndex, name, url);
            _context.Open(cameraIndex, ip);
            Print($"live window camera {cameraIndex} of {ip}: {(screen.Start() ? "playing" : "failed")}");
        }

        private static void OpenArchive(string ip, int cameraIndex, string url, DateTime start)
        {
            var screen = OpenChannel(ip, cameraIndex, null, null);
            var window = new ArchiveWindow(ip, cameraIndex, screen, _entity.CreateAgent())
                { ArchiveStreamInfo = new StreamInfo { Url = url }, StartTime = start, Position = start };
            lock (ArchiveWindows) ArchiveWindows.Add(window);
            window.Agent.OnStartArchive(window, start, false);
            Print($"archive window camera {cameraIndex} of {ip}: {(window.Agent.ArchiveStreamStart(window, window.stream_inx, screen.ChannelIndex) ? "playing" : "failed")}");
            window.Agent.OnStartArchiveInPolyscreen(window);
        }

        private static void SetIntervals(string ip, int cameraIndex, string xml)
        {
            var intervals = (List<ArchiveInterval>)new XmlSerializer(typeof(List<ArchiveInterval>)).Deserialize(new StringReader(xml));
            lock (ArchiveWindows)
                foreach (var window in ArchiveWindows.Where(x => x.Ip == ip && x.CameraIndex == cameraIndex))
                    window.TimeIntearvals.Set(window.RequestedDay, intervals.Select(x => new TimeInterval { StartTime = x.StartTime, EndTime = x.EndTime }));
            Print($"intervals camera {cameraIndex} of {ip}: " + string.Join(", ", intervals.Select(x => $"{x.StartTime:HH:mm:ss}-{x.EndTime:HH:mm:ss}")));
        }

        private static void CloseAll()
        {
            foreach (var camera in _entity.Camers.GetValues())
            {
                _entity.Camers.Remove(camera.RegistratorIP);
                camera.Dispose();
            }
            _context.Clear();
            lock (ArchiveWindows) ArchiveWindows.Clear();
            Print("all windows closed");
        }

        private static void ReadCommands()
        {
            var inputPath = Environment.GetEnvironmentVariable("UNIVERSAL_CLIENT_INPUT");
            if (string.IsNullOrEmpty(inputPath)) return;
            var reader = new StreamReader(new FileStream(inputPath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite));
            while (true)
            {
                var line = reader.ReadLine();
                if (line == null)
                {
                    Thread.Sleep(200);
                    continue;
                }
                try
                {
                    SendTyped(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e)
                {
                    Print("error " + e.Message);
                }
            }
        }

        private static void SendTyped(string[] words)
        {
            if (words.Length < 3) return;
            var parameters = new CommandParamsDictionary<string, object> { { "RegistratorIP", words[1] }, { "CameraIndex", int.Parse(words[2]) } };
            DateTime Time(string text) => DateTime.ParseExact(text, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            void Geometry(int from)
            {
                parameters["CoordinateX"] = double.Parse(words[from], CultureInfo.InvariantCulture);
                parameters["CoordinateY"] = double.Parse(words[from + 1], CultureInfo.InvariantCulture);
                parameters["Width"] = double.Parse(words[from + 2], CultureInfo.InvariantCulture);
                parameters["Height"] = double.Parse(words[from + 3], CultureInfo.InvariantCulture);
            }
            switch (words[0])
            {
                case "live-close":
                    parameters["RememberWindow"] = bool.Parse(words[3]);
                    Geometry(4);
                    Send(nameof(CommandsType.LiveWindowCloseInfo), parameters);
                    break;
                case "archive-close":
                    parameters["RememberWindow"] = bool.Parse(words[3]);
                    parameters["Time"] = Time(words[4]);
                    Geometry(5);
                    Send(nameof(CommandsType.ArchiveWindowCloseInfo), parameters);
                    break;
                case "restart-live":
                    Send(nameof(CommandsType.QueryRestartVideo), parameters);
                    break;
                case "restart-archive":
                    parameters["StartTime"] = Time(words[3]);
                    parameters["WindowIndex"] = 0;
                    Send(nameof(CommandsType.QueryRestartArchiveVideo), parameters);
                    break;
                case "archive-pause":
                    var paused = NewestArchive(words);
                    paused.Agent.OnPause(paused);
                    break;
                case "archive-play":
                    var played = NewestArchive(words);
                    played.Agent.OnPauseResume(played);
                    break;
                case "archive-frame":
                    var window = NewestArchive(words);
                    window.Position = window.Agent.PositionCompute(window, 0, window.Position, ref window.StartTime);
                    Print($"position {window.Position:yyyy-MM-dd HH:mm:ss}");
                    break;
            }
        }

        private static ArchiveWindow NewestArchive(string[] words)
        {
            lock (ArchiveWindows) return ArchiveWindows.Last(x => x.Ip == words[1] && x.CameraIndex == int.Parse(words[2]));
        }

        /// <summary>An archive window: asks the driver for its intervals and its stream restarts.</summary>
        private class ArchiveWindow : ArhiveChannelScreen, IRenderControl
        {
            public ArchiveWindow(string ip, int cameraIndex, BaseChannelScreen channel, IDriverArchiveAgent agent) : base(channel, channel.ChannelIndex)
            {
                Ip = ip;
                CameraIndex = cameraIndex;
                Agent = agent;
                IntervalsRequested = day =>
                {
                    RequestedDay = day;
                    Send(nameof(CommandsType.GetArchiveIntervals), new CommandParamsDictionary<string, object>
                    {
                        { "RegistratorIP", ip }, { "CameraIndex", cameraIndex }, { "StartTime", day }, { "WindowIndex", stream_inx }
                    });
                };
                StreamRestartRequested = start => Send(nameof(CommandsType.QueryRestartArchiveVideo), new CommandParamsDictionary<string, object>
                {
                    { "RegistratorIP", ip }, { "CameraIndex", cameraIndex }, { "StartTime", start }, { "WindowIndex", stream_inx }
                });
            }

            public string Ip { get; }
            public int CameraIndex { get; }
            public IDriverArchiveAgent Agent { get; }
            public DateTime RequestedDay { get; private set; }
            public DateTime StartTime;
            public DateTime Position;
            public ArhiveChannelScreen ArchChannel => this;
        }
    }

    /// <summary>A window's video channel: prints what it does with its RTP streams.</summary>
    public class ChannelInfo : IChannelInfo
    {
        public ChannelInfo(int cameraIndex)
        {
            CameraIndex = cameraIndex;
        }

        public int CameraIndex { get; }

        public bool RtpStreamStart(string url, int streamIndex)
        {
            Program.Print($"rtp {streamIndex} start {url}");
            return !string.IsNullOrEmpty(url);
        }

        public void RtpStreamClose(int streamIndex) => Program.Print($"rtp {streamIndex} close");

        public void RtpStreamPause(int streamIndex) => Program.Print($"rtp {streamIndex} pause");

        public void RtpStreamPlay(int streamIndex) => Program.Print($"rtp {streamIndex} play");
    }

    /// <summary>The client's polyscreen, channels and decoder, as the module sees them.</summary>
    public class ClientContext : IClientContext, IPolyscreen, IChannelService, IDecoderAdapter
    {
        private readonly HashSet<Tuple<int, string>> _open = new HashSet<Tuple<int, string>>();
        private int _nextChannel;

        public IPolyscreen Polyscreen => this;
        public IChannelService ChannelService => this;
        public IDecoderAdapter DecoderAdapter => this;
        public EntityMap<int, BaseChannelScreen> ChannelsScreens { get; } = new EntityMap<int, BaseChannelScreen>();

        public int NextChannelIndex() => Interlocked.Increment(ref _nextChannel);

        public void Open(int cameraIndex, string ip)
        {
            lock (_open) _open.Add(Tuple.Create(cameraIndex, ip));
        }

        public void Clear()
        {
            lock (_open) _open.Clear();
        }

        public bool ContainsCam(int cameraIndex, string registratorIp)
        {
            lock (_open) return _open.Contains(Tuple.Create(cameraIndex, registratorIp));
        }

        public void StopDecoder(int streamIndex) => Program.Print($"decoder {streamIndex} stopped");
    }
}
