/*
 * Plays the configuration window's side of the pipe against a workstation driver. The test owns
 * the server end of the fixed pipe name and waits for the driver to connect after
 * StartWorkstation. Every frame is an 8-byte header whose bytes 4–7 hold the body length, followed
 * by the UTF-8 JSON of a DataPackage. Call sends a request with an id, then Read takes the next
 * package, acknowledges it and expects it to carry the same id. Because the pipe name is fixed,
 * the assembly's disabled test parallelization keeps these tests from colliding.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SecurOsModels;
using SecurOsModels.ConfigModels;
using Xunit;

namespace SecurOs.Tests
{
    /// <summary>
    /// Plays the configuration window's process on its pipe against a workstation driver.
    /// </summary>
    public class GuiProtocolTests
    {
        private static void Write(Stream pipe, DataPackage pack)
        {
            // For a 10-byte body the frame is 18 bytes. Bytes 0–3 stay zero, bytes 4–7 hold 10 in
            // machine byte order, and the body starts at byte 8.
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(pack));
            var frame = new byte[8 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 4);
            body.CopyTo(frame, 8);
            pipe.Write(frame, 0, frame.Length);
        }

        private static void ReadExactly(Stream pipe, byte[] buffer)
        {
            // Read may return fewer bytes than asked, so it loops until the buffer is full. A zero
            // count means the other end closed, which ends the loop with EndOfStreamException.
            for (var read = 0; read < buffer.Length;)
            {
                var count = pipe.Read(buffer, read, buffer.Length - read);
                if (count == 0) throw new EndOfStreamException();
                read += count;
            }
        }

        /// <summary>Reads the driver's next package and acknowledges it as the GUI process does.</summary>
        private static DataPackage Read(Stream pipe)
        {
            var header = new byte[8];
            ReadExactly(pipe, header);
            // The body length comes from the header's bytes 4–7, as Write put it there.
            var body = new byte[BitConverter.ToInt32(header, 4)];
            ReadExactly(pipe, body);
            var pack = JsonConvert.DeserializeObject<DataPackage>(Encoding.UTF8.GetString(body));
            // The acknowledgement echoes the package's Ack in a Result whose CallDone message
            // reports success.
            Write(pipe, new DataPackage { Type = PackageType.Result, Ack = pack.Ack, Msg = new Message { Type = GuiMessageType.CallDone, Result = true } });
            return pack;
        }

        private static DataPackage Call(Stream pipe, int id, GuiMessageType type, object data = null)
        {
            // The payload is serialized to a JSON string and stored inside Msg.Data, so it is
            // encoded twice within the frame.
            Write(pipe, new DataPackage
            {
                Type = PackageType.Message, HostMsgId = id,
                Msg = new Message { Type = type, Data = data == null ? null : JsonConvert.SerializeObject(data) }
            });
            // The next package from the driver is taken as the answer, so a call must not overlap
            // another unanswered one.
            var answer = Read(pipe);
            Assert.Equal(id, answer.HostMsgId);
            return answer;
        }

        [Fact]
        public void ServerCheckFindsCamerasAndAClosedSocketIsAConnectError()
        {
            using (var server = new VideoServerProcess())
            using (var pipe = new NamedPipeServerStream("GUI.SecurOsPipe", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            using (var host = new DriverTestHost(false, file => DriverTestHost.Find(file, 2).Active = false))
            {
                // Listening starts before the workstation is started so the driver's connection
                // attempt is not missed, and it gets 20 seconds.
                var connected = pipe.WaitForConnectionAsync();
                host.StartWorkstation();
                Assert.True(connected.Wait(TimeSpan.FromSeconds(20)));
                // The request points at the local video server process's API and socket ports.
                var request = new RegistratorInfo { HostName = "127.0.0.1", Port = server.ApiPort, SocketPort = server.SocketPort, Login = "admin", Password = "admin", Sdn = 2 };

                var found = JsonConvert.DeserializeObject<RegistratorInfo>(Call(pipe, 1, GuiMessageType.GetServer, request).Msg.Data);
                Assert.Equal(RegistratorState.Connected, found.State);
                // The server reports camera 1 as connected and camera 2 as not.
                Assert.Equal(new[] { (1, "Камера 1", true), (2, "Камера 2", false) }, found.AvailableCams.Select(x => (x.Input, x.Name, x.Connected)));

                // A free port has no listener, so the socket connect fails. The answer must then
                // say ServerConnectError and not connected.
                request.SocketPort = VideoServerProcess.FreePort();
                var refused = JsonConvert.DeserializeObject<RegistratorInfo>(Call(pipe, 2, GuiMessageType.GetServer, request).Msg.Data);
                Assert.Equal(RegistratorState.ServerConnectError, refused.State);
                Assert.False(refused.Connected);

                // A body that is no package ends the driver's reader, which disconnects so that its next send connects again.
                var junk = new byte[12];
                // The header announces 4 bytes and the body is "junk", which is not a package, and
                // the wait ends once the proxy reports it is disconnected.
                BitConverter.GetBytes(4).CopyTo(junk, 4);
                Encoding.UTF8.GetBytes("junk").CopyTo(junk, 8);
                pipe.Write(junk, 0, junk.Length);
                VideoServerProcess.Until(() => SecurOs.Gui.GuiHostProxy.IsHostConnected ? null : "");
            }
        }

        [Fact]
        public void ConfigurationIsSentEditedAndSavedBackAndPtzIsAnswered()
        {
            using (var pipe = new NamedPipeServerStream("GUI.SecurOsPipe", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            using (var host = new DriverTestHost(false, file => DriverTestHost.Find(file, 2).Active = false))
            {
                var connected = pipe.WaitForConnectionAsync();
                host.StartWorkstation();
                Assert.True(connected.Wait(TimeSpan.FromSeconds(20)));

                var sent = Call(pipe, 1, GuiMessageType.GetConfig);
                Assert.Equal(GuiMessageType.GetConfig, sent.Msg.Type);
                var config = JsonConvert.DeserializeObject<ConfigInfoModel>(sent.Msg.Data);
                var server = config.DriverInfoModels.Single().Nested.First(x => x.Sdn == 2);
                Assert.Equal(("127.0.0.1", 18080), (server.HostName, server.Port));
                Assert.Equal(new[] { 3, 5 }, server.Nested.Select(x => x.Sdn));

                // One rename, one removal, one addition without an Sdn and one port change are
                // sent back together in a single SaveConfig.
                server.Nested.Single(x => x.Sdn == 3).Name = "Въезд";
                server.Nested.RemoveAll(x => x.Sdn == 5);
                server.Nested.Add(new CameraInfoModel { Name = "Камера 7", Input = 7, IsActive = true, DevType = 1 });
                server.Port = 18100;
                var saved = Call(pipe, 2, GuiMessageType.SaveConfig, config);
                Assert.Equal(GuiMessageType.SaveConfig, saved.Msg.Type);

                // The core's file must show every edit. The added camera gets a new Sdn above the
                // sample's 6, DevType 1 and Address 7 from its input, and the port is kept as the
                // string "18100".
                var core = host.Core.File.Devices.SelectMany(DriverTestHost.Flatten).ToList();
                Assert.Equal("Въезд", core.Single(x => x.Sdn == 3).Name);
                Assert.DoesNotContain(core, x => x.Sdn == 5);
                var added = core.Single(x => x.Name == "Камера 7");
                Assert.Equal((1, 7), (added.DevType, added.Address));
                Assert.True(added.Sdn > 6);
                Assert.Equal("18100", core.Single(x => x.Sdn == 2).Params["Port"]);
                // The device file on disk must also be rewritten with the new camera.
                Assert.Contains("Камера 7", File.ReadAllText(host.DeviceFilePath));

                // Camera 3 sits under inactive server 2, so either a PTZ answer or an Error is
                // accepted.
                var ptz = Call(pipe, 3, GuiMessageType.PtzMoveCmd, new PtzCommandInfo { Sdn = 3, Cmd = PtzCommand.Up, Speed = 50 });
                Assert.Contains(ptz.Msg.Type, new[] { GuiMessageType.PtzMoveCmd, GuiMessageType.Error });
                // ConfigClosed is sent without an id and no answer is read.
                Write(pipe, new DataPackage { Type = PackageType.Message, Msg = new Message { Type = GuiMessageType.ConfigClosed } });
            }
        }
    }
}
