/*
 * Checks PipeProxy against a named pipe server. A send with no server fails, and a send that
 * connects writes one frame. A frame from the server is raised through OnMsg. A frame with an
 * unexpected header stops reading and leaves the proxy disconnected.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using SecurOs.Transport;
using Xunit;

namespace SecurOs.Tests
{
    public class PipeProxyTests
    {
        [Fact]
        public void MessagesAreFramedBothWaysAndABadHeaderStopsReadingAndDisconnects()
        {
            // No server listens on this name, so the send reports false.
            Assert.False(new PipeProxy("SecurOs.Test.Missing.Pipe").SendMsg("nobody"));

            using (var server = new NamedPipeServerStream("SecurOs.Test.Pipe", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                var connected = server.WaitForConnectionAsync();
                var proxy = new PipeProxy("SecurOs.Test.Pipe");
                var received = new Inbox();
                proxy.OnMsg += (sender, text) => received.Add(text);

                // Sending connects the proxy to the server waiting above.
                Assert.True(proxy.SendMsg("Камера 1"));
                Assert.True(connected.Wait(5000));
                var body = Encoding.UTF8.GetBytes("Камера 1");
                // A frame is an 8-byte header followed by the body: an int32 0, then the int32
                // byte length of the UTF-8 body. Камера 1 encodes to 14 bytes here, so the frame
                // is 22 bytes.
                var frame = new byte[8 + body.Length];
                Assert.Equal(frame.Length, server.Read(frame, 0, frame.Length));
                Assert.Equal(0, BitConverter.ToInt32(frame, 0));
                Assert.Equal(body.Length, BitConverter.ToInt32(frame, 4));
                Assert.Equal("Камера 1", Encoding.UTF8.GetString(frame, 8, body.Length));

                // The same frame written back by the server must arrive through OnMsg.
                server.Write(frame, 0, frame.Length);
                Assert.Equal("Камера 1", received.Take());

                // Setting the first header int to 1 makes the frame unacceptable, so no message
                // may arrive within 1 s.
                BitConverter.GetBytes(1).CopyTo(frame, 0);
                server.Write(frame, 0, frame.Length);
                Assert.Null(received.Take(1000));
                // The reader that stopped has disconnected, so the next send connects again.
                Assert.False(proxy.IsHostConnected);
                proxy.DisconnectFromHost(false);
            }
        }

        private class Inbox
        {
            private readonly System.Collections.Concurrent.BlockingCollection<string> _items = new System.Collections.Concurrent.BlockingCollection<string>();
            public void Add(string item) => _items.Add(item);
            /// <summary>
            /// Returns null when nothing arrives within the timeout, which lets the test assert
            /// that a frame produced no message.
            /// </summary>
            public string Take(int timeout = 5000) => _items.TryTake(out var item, timeout) ? item : null;
        }
    }
}
