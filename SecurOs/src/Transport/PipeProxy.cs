using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using SecurOs.Common;

namespace SecurOs.Transport
{
    public class PipeProxy
    {
        /// <summary>
        /// Frame header: bytes 0 to 3 must be 0, and bytes 4 to 7 hold the body length as a
        /// native-endian Int32.
        /// </summary>
        public static readonly int HeaderSize = 8;

        private static readonly string PipeReadThreadName = "SecurOS_Pipe_thread";

        private PipeStream _pipe;
        private bool _isHostConnected = false;

        public string PipeName { get; }
        private readonly object _syncObj = new object();
        private readonly object _hostLockObj = new object();

        public PipeProxy(string pipeName)
        {
            this.PipeName = pipeName;
        }

        private bool SendCall(PipeStream pipe, string msg)
        {
            try
            {
                var buffer = Pack(msg);
                pipe.Write(buffer, 0, buffer.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string WildcardToRegex(string pattern)
        {
            return "^" + Regex.Escape(pattern).
                Replace("\\*", ".*").
                Replace("\\?", ".") + "$";
        }

        private bool CheckHostPipeExist()
        {
            var list = new List<string>();
            var findData = new NativeMethods.Win32FindData();

            // Lists existing pipes so that Connect is only tried when the host has created its
            // pipe. PipeName is matched as a wildcard pattern.
            using (var handle = NativeMethods.FindFirstFile("\\\\.\\pipe\\*", findData))
            {
                if (handle.IsInvalid) return false;
                var pattern = WildcardToRegex(PipeName);
                do
                {
                    if (Regex.IsMatch(findData.cFileName, pattern))
                        list.Add(findData.cFileName);
                } while (NativeMethods.FindNextFile(handle, findData));
            }

            return list.Count > 0;
        }

        /// <summary>
        /// Makes up to 5 attempts of 1500 ms each, so it can block for about 7.5 s while holding
        /// _hostLockObj.
        /// </summary>
        public bool ConnectToHost()
        {
            lock (_hostLockObj)
            {
                if (!CheckHostPipeExist())
                    return false;
                if (IsHostConnected)
                    return true;

                var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);

                var curAttempt = 0;
                while (true)
                {
                    curAttempt++;
                    try
                    {
                        pipe.Connect(1500);
                        break;
                    }
                    catch (TimeoutException)
                    {
                        if (curAttempt >= 5)
                        {
                            pipe.Dispose();
                            return false;
                        }
                    }
                }

                StartReadRoutine(pipe);
                return true;
            }
        }

        private void StartReadRoutine(PipeStream pipe)
        {
            lock (_syncObj)
            {
                IsHostConnected = true;
                this._pipe = pipe;
                var thread = new Thread(ReadRoutine);
                thread.SetApartmentState(ApartmentState.MTA);
                thread.Name = PipeReadThreadName;
                thread.Start(pipe);
            }
        }

        /// <summary>
        /// A header whose first word is nonzero ends the read loop, which then disconnects.
        /// </summary>
        private static int AnalyzeHeader(byte[] header)
        {
            if (header.Length != HeaderSize)
                throw new ArgumentException();

            if (BitConverter.ToInt32(header, 0) != 0)
                throw new Exception();

            return BitConverter.ToInt32(header, 4);
        }

        private void CompleteBufferRead(Stream pipe, byte[] buffer)
        {
            int justRead;
            var totalRead = 0;
            while (totalRead != buffer.Length)
            {
                // Read may return fewer bytes than asked for, so it loops until the buffer is
                // full. A return of 0 means the pipe was closed.
                justRead = pipe.Read(buffer, totalRead, buffer.Length - totalRead);
                if (justRead == 0)
                    throw new IOException();
                totalRead += justRead;
            }
        }

        /// <summary>
        /// Example: "ab" packs to 10 bytes, 8 header bytes followed by 2 body bytes, and the length
        /// field is 2. A null message sends a header that announces an empty body.
        /// </summary>
        private static byte[] Pack(string message)
        {
            if (message == null)
                return new byte[HeaderSize];
            using (var ms = new MemoryStream())
            {
                ms.Write(new byte[HeaderSize], 0, HeaderSize); // note how we reserve space for the header
                var bodyTmp = Encoding.UTF8.GetBytes(message); // now we encode the body
                ms.Write(bodyTmp, 0, bodyTmp.Length); // write the body after the header
                ms.Position = 0; // move back to the beginning
                var res = ms.ToArray();
                // now fill in the header
                Buffer.BlockCopy(BitConverter.GetBytes(0), 0, res, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(res.Length - HeaderSize), 0, res, 4, 4);
                return res;
            }
        }

        private void ReadRoutine(object o)
        {
            var pipe = (PipeStream) o; // this parameter comes from the thread creation
            while (true)
            {
                try
                {
                    var headerBuffer = new byte[HeaderSize]; // allocate a new header (probably a better way to do this)
                    CompleteBufferRead(pipe, headerBuffer); // fill the header (blocking if needed)
                    var bodyBuffer =
                        new byte[AnalyzeHeader(headerBuffer)]; // allocate the body space based on the header
                    CompleteBufferRead(pipe, bodyBuffer); // fill the body (blocking if needed)
                    // note: it's necessary to wait for blocking reads to complete before allocating the next round
                    // or else you'll just wind up overwriting the body buffer before it's processed.

                    var body = Encoding.UTF8.GetString(bodyBuffer); // translate from UTF-8 to UTF-16...not always needed

                    OnMsg?.Invoke(this, body); // hand it off to the registered receiver
                }
                catch (Exception) // the pipe was closed, or a bad header or a handler failed
                {
                    // Any failure clears the connected state, so the next send connects again; a
                    // reader whose pipe was already replaced leaves the new one alone.
                    if (_pipe == pipe)
                        DisconnectFromHost(false);
                    break;
                }
            }
        }

        public event EventHandler<string> OnMsg = delegate { };
        public event EventHandler<bool> OnHostConnected = delegate { };

        /// <summary>
        /// withWait blocks until the peer has read every byte already written, and only then closes
        /// the pipe.
        /// </summary>
        public void DisconnectFromHost(bool withWait)
        {
            PipeStream pipe;
            lock (_syncObj)
            {
                IsHostConnected = false;
                if (_pipe == null) return;
                pipe = _pipe;
                _pipe = null;
            }

            if (withWait)
                pipe.WaitForPipeDrain();
            pipe.Close();
        }

        public bool SendMsg(string msg)
        {
            // Sending reconnects lazily when no pipe is connected.
            if (!IsHostConnected)
                if (!ConnectToHost())
                    return false;

            PipeStream pipe;
            lock (_syncObj)
            {
                if (_pipe == null) return false;
                pipe = _pipe;
            }

            return SendCall(pipe, msg);
        }

        /// <summary>
        /// Raises OnHostConnected only when the value actually changes, so repeated sets do not
        /// produce duplicate notifications.
        /// </summary>
        public bool IsHostConnected
        {
            get { return _isHostConnected; }
            private set
            {
                if (_isHostConnected == value) return;
                _isHostConnected = value;
                OnHostConnected?.Invoke(this, value);
            }
        }
    }
}
