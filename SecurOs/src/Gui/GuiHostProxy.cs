/*
 * Talks to the GUI process over the named pipe, starting that process or attaching to it when the
 * pipe is not present. Each message is a DataPackage serialized to UTF-8 JSON behind an 8-byte
 * header holding a version of 0 and the body length. SendMsg tags the package with a new Ack id,
 * writes it, and blocks until one of three things happens: the reader thread receives a CallDone
 * result with that id, the wait times out, or the pipe is dropped. Every other incoming package is
 * raised through OnMsg on that reader thread. A read failure disconnects, and the next SendMsg
 * reconnects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SecurOs.Common;
using SecurOsModels;

namespace SecurOs.Gui
{
    public class GuiHostProxy
    {
        /// <summary>
        /// Размер заголовка в байтах
        /// </summary>
        public static readonly int HeaderSize = 8;
        /// <summary>
        /// Имя процесса, обрабатывающего Gui
        /// </summary>
        public static readonly string HostProcessName = DriverConst.GuiProcessName;
        /// <summary>
        /// Директория процесса обрабатывающего Gui
        /// </summary>
        public static string HostDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Путь к исполняемому файлу процесса, обрабатывающему Gui
        /// </summary>
        public static string HostFullPath = Path.Combine(HostDir, HostProcessName + ".exe");
        /// <summary>
        /// Matched exactly by CheckHostPipeExist, since the name contains no wildcard characters.
        /// </summary>
        private const string PipeName = "GUI.SecurOsPipe";
        /// <summary>
        /// Started or attached in CheckHost and cleared when the process exits. IsHostRunning
        /// reflects it.
        /// </summary>
        private Process _hostProcess;
        /// <summary>
        /// Serializes host start-up and connecting. ConnectToHost takes it and then calls
        /// CheckHost, which takes it again; Monitor allows this on the same thread.
        /// </summary>
        private readonly object _startHostLockObj = new object();
        /// <summary>
        /// Guards _pipe and the connected flag while connecting and disconnecting.
        /// </summary>
        private readonly object _syncObj = new object();
        private PipeStream _pipe;
        /// <summary>
        /// Milliseconds that a SendCall waits for its acknowledgement: 60 seconds.
        /// </summary>
        private static int WAIT_TIME = 60000;
        /// <summary>
        /// Incremented atomically for each call, so the first call gets Ack 1.
        /// </summary>
        private long _nextCallId;
        /// <summary>
        /// Calls waiting for a CallDone reply, keyed by Ack. An entry leaves on its reply, a
        /// timeout, a write failure or a disconnect, and whichever path removes it is the one that
        /// completes it.
        /// </summary>
        private readonly ConcurrentDictionary<long, TaskCompletionSource<bool>> _callMap = new ConcurrentDictionary<long, TaskCompletionSource<bool>>();
        /// <summary>
        /// Запращивает состояние процесса отображающий GUI
        /// </summary>
        public bool IsHostRunning => _hostProcess != null;
        /// <summary>
        /// Set when a reader starts and cleared on disconnect. SendMsg connects first while it is
        /// false.
        /// </summary>
        public static bool IsHostConnected { get; private set; } = false;

        /// <summary>
        /// Registers the call before writing, so a reply arriving right after the write finds its
        /// entry. Returns the Result flag from the GUI's CallDone reply, or false on a write
        /// failure, timeout or disconnect. A cancelled token makes Wait throw
        /// OperationCanceledException.
        /// </summary>
        private bool SendCall(PipeStream pipe, DataPackage pack, CancellationToken token = default(CancellationToken))
        {
            var callId = Interlocked.Increment(ref _nextCallId);
            pack.Ack = callId;
            var result = new TaskCompletionSource<bool>(false);
            _callMap[callId] = result;
            var msg = Pack(pack);
            try
            {
                pipe.Write(msg, 0, msg.Length);
            }
            catch (Exception)
            {
                // A pipe closed meanwhile fails the call and leaves no entry behind.
                _callMap.TryRemove(callId, out _);
                return false;
            }
            if (result.Task.Wait(WAIT_TIME, token))
            {
                return result.Task.Result;
            }
            else
            {
                try
                {
                    // TryRemove settles the race with the reader. If the reply removed the entry
                    // first, nothing is completed here, and false is returned anyway.
                    if (_callMap.TryRemove(callId, out result) && result != null)
                    {
                        result.SetResult(false);
                        result.Task.Dispose();
                    }
                }
                catch
                {
                }
                return false;
            }
        }
        /// <summary>
        /// The empty initial delegates let the events be raised with no subscribers.
        /// </summary>
        public event EventHandler<DataPackage> OnMsg = delegate { };
        public event EventHandler OnHostClosed = delegate { };

        /// <summary>
        /// For example, GUI.SecurOsPipe becomes ^GUI\.SecurOsPipe$: '*' and '?' would act as
        /// wildcards, and every other character must match literally.
        /// </summary>
        private static string WildcardToRegex(string pattern)
        {
            return "^" + Regex
                .Escape(pattern)
                .Replace("\\*", ".*")
                .Replace("\\?", ".") + "$";
        }

        /// <summary>
        /// Lists the local pipe namespace through FindFirstFile and FindNextFile and reports
        /// whether a pipe matching PipeName exists. An invalid search handle counts as no pipe.
        /// </summary>
        private bool CheckHostPipeExist()
        {
            var list = new List<string>();
            var findData = new NativeMethods.Win32FindData();
            using (var hFindFile = NativeMethods.FindFirstFile(@"\\.\pipe\*", findData))
            {
                if (hFindFile.IsInvalid)
                    return false;

                var regex = WildcardToRegex(PipeName);
                do
                {
                    if (Regex.IsMatch(findData.cFileName, regex))
                    {
                        list.Add(findData.cFileName);
                    }
                }
                while (NativeMethods.FindNextFile(hFindFile, findData));
            }

            return list.Count > 0;
        }

        /// <summary>
        /// Запращивает подключение к внешнему процессу, отображающему GUI
        /// </summary>
        public bool ConnectToHost()
        {
            //если GUI процесс еще не запущен, то необходимо запустить его
            lock (_startHostLockObj)
            {
                // With no pipe, the GUI process is started or attached and then a connection is
                // tried. With the pipe visible and already connected, nothing is done. With the
                // pipe visible but not connected, the code goes straight to connecting.
                if(!CheckHostPipeExist())
                {
                    if (!CheckHost())
                        return false;
                }
                else if(IsHostConnected)//Если каналы видны и мы уже подключены к GUI 
                    return true;

                //Производим подключения к GUI процессу
                var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                // Makes up to five attempts of one second each. Only timeouts are retried, and
                // other connect errors propagate to the caller.
                var retry = 0;
                while (true)
                {
                    retry++;
                    try
                    {
                        pipe.Connect(1000);
                        break;
                    }
                    catch (TimeoutException)
                    {
                        if (retry >= 5)
                        {
                            //Не удалось подключиться к процессу обработки GUI.
                            pipe.Dispose();
                            return false;
                        }
                    }
                }

                // On success the pipe is handed to a new reader thread, which also marks the proxy
                // as connected.
                StartReadRoutine(pipe);
                return true;
            }
        }
        /// <summary>
        /// Kills every process with the host's name, not only the one in _hostProcess. A failed
        /// Kill is ignored.
        /// </summary>
        public void KillHostProcess()
        {
            Process[] processesByName = Process.GetProcessesByName(HostProcessName);
            foreach (var p in processesByName)
            {
                try
                {
                    p.Kill();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// The pipe is passed to the thread as its argument, so the reader can later tell whether
        /// _pipe has since been replaced.
        /// </summary>
        private void StartReadRoutine(PipeStream pipe)
        {
            lock (_syncObj)
            {
                IsHostConnected = true;
                _pipe = pipe;
                var readThread = new Thread(ReadRoutine);
                readThread.SetApartmentState(ApartmentState.MTA);
                readThread.Name = "ReadPipeGui_thread";
                readThread.Start(pipe);
            }
        }
        /// <summary>
        /// Проверка заголовка пакета
        /// </summary>
        /// <returns>Размер тела пакета</returns>
        private static int AnalyzeHeader(byte[] header)
        {
            // A version other than 0 throws, which stops the reader loop and disconnects.
            if (header.Length != HeaderSize)
                throw new ArgumentException();
            //Прочитать версию протокола
            if (BitConverter.ToInt32(header, 0) != 0)
                throw new Exception();
            //Прочитать длину тела
            return BitConverter.ToInt32(header, 4);
        }
        /// <summary>
        /// Writes a zero placeholder header, appends the UTF-8 JSON, then fills the header with 0
        /// in bytes 0–3 and the body length in bytes 4–7. For example, a 120-byte JSON body gives a
        /// 128-byte array with 120 in the length field. A null package yields a bare header with
        /// version 0 and length 0.
        /// </summary>
        private static byte[] Pack(DataPackage message)
        {
            if (message == null)
                return new byte[HeaderSize];

            using (var output = new MemoryStream())
            {
                //Заполнить заголовок
                output.Write(new byte[HeaderSize], 0, HeaderSize);
                //Перевести команду в json
                var jsonStr = JsonConvert.SerializeObject(message);
                var msgBytes = Encoding.UTF8.GetBytes(jsonStr);
                //Заполнить тело
                output.Write(msgBytes, 0, msgBytes.Length);

                //Заполнить байт версии протокола заголовка
                output.Position = 0;
                var data = output.ToArray();
                Buffer.BlockCopy(BitConverter.GetBytes((uint)0), 0, data, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(data.Length - HeaderSize), 0, data, 4, 4);

                return data;
            }
        }
        /// <summary>
        /// A pipe read may return fewer bytes than requested, so this loops until the buffer is
        /// full; a 100-byte body arriving as 60 and then 40 takes two reads. A read of 0 means the
        /// other end closed, and the IOException ends the reader loop.
        /// </summary>
        private void CompleteBufferRead(Stream pipe, byte[] buffer)
        {
            int length;
            var result = 0;
            while (result != buffer.Length)
            {
                length = pipe.Read(buffer, result, buffer.Length - result);
                if (length == 0)
                    throw new IOException();

                result += length;
            }
        }

        /// <summary>
        /// Reads one framed package per iteration on the dedicated thread. A CallDone result
        /// completes the matching waiting SendCall, and one whose Ack is no longer waiting is
        /// dropped. Packages without Msg are skipped. All others go to OnMsg synchronously on this
        /// thread, so a handler that blocks here also stops acknowledgements from being read.
        /// </summary>
        private void ReadRoutine(object o)
        {
            var pipe = (PipeStream)o;
            while (true)
            {
                try
                {
                    var headBuff = new byte[HeaderSize];
                    CompleteBufferRead(pipe, headBuff);

                    // A negative length in the header makes this allocation throw, which also ends
                    // the loop.
                    var bodyBuff = new byte[AnalyzeHeader(headBuff)];
                    CompleteBufferRead(pipe, bodyBuff);
                    var jsonStr = Encoding.UTF8.GetString(bodyBuff);

                    var result = JsonConvert.DeserializeObject<DataPackage>(jsonStr);
                    if (result?.Msg == null)
                        continue;

                    if (result.Type == PackageType.Result && result.Msg.Type == GuiMessageType.CallDone)
                    {
                        if (_callMap.TryRemove(result.Ack,out var task))
                        {
                            task.SetResult(result.Msg.Result);
                        }
                        continue;
                    }

                    OnMsg?.Invoke(this, result);
                }
                catch (Exception)
                {
                    // Any failure ends the reader and disconnects, so the next send connects
                    // again; a reader whose pipe was already replaced leaves the new one alone.
                    if (_pipe == pipe)
                        DisconnectFromHost(false);
                    break;
                }
            }
        }
        /// <summary>
        /// Запращивает отключение от текущего процесса, обрабатывающего GUI
        /// </summary>
        public void DisconnectFromHost(bool withWait)
        {
            // The pipe is taken and cleared under _syncObj, so when callers race, only one closes
            // it. The others return after clearing the flag.
            PipeStream stream;
            lock (_syncObj)
            {
                IsHostConnected = false;
                if (_pipe == null)
                    return;
                stream = _pipe;
                _pipe = null;
            }

            // Calls still waiting for their acknowledgement fail now, not after WAIT_TIME.
            foreach (var callId in _callMap.Keys)
                if (_callMap.TryRemove(callId, out var call))
                    call.TrySetResult(false);

            // With withWait set, the GUI can read everything already written before the pipe
            // closes.
            if (withWait)
                stream.WaitForPipeDrain();
            stream.Close();
        }
        /// <summary>
        /// Запращивает отправку пакета с данными в внешний процесс, обрабатывающий GUI
        /// </summary>
        public bool SendMsg(DataPackage pack)
        {
            // Connects lazily when not connected. A failed connect returns false without sending.
            if (!IsHostConnected && !ConnectToHost())
                return false;
            PipeStream stream;
            // The pipe is read under the lock but used outside it, so the wait in SendCall holds
            // no lock. A disconnect in between leaves _pipe null, and the call returns false.
            lock (_syncObj)
            {
                if (_pipe == null)
                    return false;
                stream = _pipe;
            }
            return SendCall(stream, pack);
        }
        /// <summary>
        /// Проверяет запущен ли процесс отображающий GUI, в случае отсутствия запускает его
        /// </summary>
        public bool CheckHost()
        {
            // Fast path without the lock once a process is known.
            if (_hostProcess != null)
                return true;
            lock (_startHostLockObj)
            {
                // An already running process with the host name is adopted, taking the first one
                // returned. Otherwise the executable next to this assembly is started, provided
                // the file exists.
                var procByName = Process.GetProcessesByName(HostProcessName);
                if (procByName.Length == 0)
                {
                    if (!File.Exists(HostFullPath))
                        return false;

                    _hostProcess = Process.Start(HostFullPath);
                    if (_hostProcess == null)
                        return false;
                }
                else
                {
                    _hostProcess = procByName[0];
                }

                // Exited is raised only when EnableRaisingEvents is set.
                _hostProcess.EnableRaisingEvents = true;
                _hostProcess.Exited += HostProcessOnExited;
            }
            return _hostProcess != null;
        }

        /// <summary>
        /// Clears _hostProcess so the next CheckHost starts or attaches again. Then raises
        /// OnHostClosed, which DrvGui uses to release its configuration lock.
        /// </summary>
        private void HostProcessOnExited(object sender, EventArgs eventArgs)
        {
            lock (_startHostLockObj)
            {
                _hostProcess.Exited -= HostProcessOnExited;
                _hostProcess = null;
                OnHostClosed?.Invoke(this, new EventArgs());
            }
        }
    }
}
