/*
 * Sends commands to a separate client process over a named pipe and collects its answers. Connect
 * must run first: it finds a running client whose command line matches the wanted mode or launches
 * one, then opens the pipe through PipeProxy. Until then Connected is false and sends fail. A
 * synchronous send parks a TaskCompletionSource under a process-wide message id, and OnHostMessage
 * completes it when an answer with that RequestID arrives; other incoming messages go to
 * OnMsgEvent. When the process exits, pending waits are cancelled and OnHostClosed fires.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SecurOs.Common;
using SecurOs.Messages.Messages;
using SecurOs.Messages.Messages.Commands;

namespace SecurOs.Transport
{
    public class ClientHostProxy : IClientSender
    {
        private static readonly object LockIncrementObj = new object();
        private static uint _nextMsgId;

        private readonly bool _isDriverHost;
        private PipeProxy _pipeProxy;

        private const int WaitTime = 20000;

        private Process _hostProcess;

        /// <summary>
        /// Ids run from 1 to uint.MaxValue and then restart at 1, never 0. The lock is static, so
        /// ids stay unique across every proxy in the process until they wrap.
        /// </summary>
        private static uint NextMsgId
        {
            get
            {
                lock (LockIncrementObj)
                {
                    if (_nextMsgId == uint.MaxValue)
                        _nextMsgId = 0;
                    return ++_nextMsgId;
                }
            }
        }

        public event InputMessageDelegate OnMsgEvent;
        public event EventHandler OnHostClosed = delegate { };

        /// <summary>
        /// Pending synchronous requests, keyed by message id. Each entry lives from just before its
        /// send until an answer, the timeout cleanup or a host exit removes it.
        /// </summary>
        private readonly ConcurrentDictionary<uint, TaskCompletionSource<OutputCommandBase>> _receiveCmdMap =
            new ConcurrentDictionary<uint, TaskCompletionSource<OutputCommandBase>>();

        public ClientHostProxy(string pipeName, bool isDriverHost)
        {
            _isDriverHost = isDriverHost;
            _pipeProxy = new PipeProxy(pipeName);
            _pipeProxy.OnMsg += OnHostMessage;
        }

        /// <summary>
        /// Answers go to the waiting SendCommandSync by RequestID; other messages reach each
        /// subscriber through BeginInvoke, so a slow handler does not stall reading. Exceptions
        /// stop here because PipeProxy's read loop disconnects on any exception from its OnMsg
        /// handler.
        /// </summary>
        private void OnHostMessage(object sender, string msg)
        {
            try
            {
                var inputMsg = MessageHelper.GetOutputMessage(MessageHelper.GetMessageCore(msg));

                if (inputMsg.Command.TypeAnswer == MsgTypeAnswer.IsAnswer)
                {
                    SetReceiveCmd(inputMsg.Command, inputMsg.RequestID);
                    return;
                }

                var msgHandler = OnMsgEvent;
                if (msgHandler == null)
                    return;

                msgHandler.GetInvocationList().Cast<InputMessageDelegate>().ToList().ForEach(x =>
                {
                    if (x != null)
                        x.BeginInvoke(inputMsg, null, null);
                });
            }
            catch (Exception)
            {
            }
        }

        public bool Connected => _hostProcess != null && _pipeProxy.IsHostConnected;

        /// <summary>
        /// Polls once a second, timeMs / 1000 times: 2500 ms gives two checks, and anything under
        /// 1000 ms returns false without checking.
        /// </summary>
        public bool WaitForClientRun(int timeMs, CancellationToken token)
        {
            var countSec = timeMs / 1000;
            for (var i = 0; i < countSec; i++)
            {
                if (Connected) return true;
                token.ThrowIfCancellationRequested();
                Task.Delay(1000, token).Wait(token);
            }

            return false;
        }

        /// <summary>
        /// Returns only whether the pipe write succeeded. No answer is awaited for this id.
        /// </summary>
        public bool SendCommandAsync(InputCommandBase command)
        {
            return SendCommandAsync(command, NextMsgId);
        }

        private bool SendCommandAsync(InputCommandBase command, uint msgId)
        {
            if (!Connected) return false;
            command.Driver = DriverConst.Driver;
            var newMsg = MessageHelper.GetMessageCore(new InputMessage(msgId, Guid.Empty, command)).ToString();
            return _pipeProxy.SendMsg(newMsg);
        }

        /// <summary>
        /// The waiter is stored before sending, so an answer that arrives immediately still finds
        /// it. The result is the answer on success, or null if the send fails or a host exit
        /// cancels the wait. A cancelled token throws OperationCanceledException, and timeout ms
        /// without an answer throws TimeoutException.
        /// </summary>
        public OutputCommandBase SendCommandSync(InputCommandBase sendCmd, CancellationToken token = default,
            int timeout = WaitTime)
        {
            var isTimeoutEx = true;
            // Sets the same flag that OnHostMessage checks on incoming commands to route them back
            // here.
            sendCmd.TypeAnswer = MsgTypeAnswer.IsAnswer;
            // подписываемся на сообщения от клиента
            var idWaitCommand = new TaskCompletionSource<OutputCommandBase>();
            var msgId = NextMsgId;
            _receiveCmdMap[msgId] = idWaitCommand;
            try
            {
                if (!SendCommandAsync(sendCmd, msgId))
                    isTimeoutEx = false;
                else if (idWaitCommand.Task.Wait(timeout, token))
                    return idWaitCommand.Task.Result;
            }
            catch (OperationCanceledException)
            {
                isTimeoutEx = false;
            }
            catch (AggregateException)
            {
                // The wait was cancelled because the client process ended.
                isTimeoutEx = false;
            }

            // Removes the entry if no answer claimed it, so SetReceiveCmd ignores a late answer
            // with this id.
            if (_receiveCmdMap.TryRemove(msgId, out idWaitCommand))
            {
                idWaitCommand?.TrySetCanceled();
                idWaitCommand?.Task.Dispose();
            }

            token.ThrowIfCancellationRequested();
            if (isTimeoutEx)
                throw new TimeoutException("Истекло время ожидания ответа от клиента");
            return null;
        }

        public T SendCommandSync<T>(InputCommandBase sendCmd, CancellationToken token = default, int timeout = WaitTime)
            where T : OutputCommandBase => SendCommandSync(sendCmd, token, timeout) as T;

        /// <summary>
        /// TryRemove lets only the first answer for an id complete the wait.
        /// </summary>
        private void SetReceiveCmd(OutputCommandBase cmd, uint msgId)
        {
            try
            {
                if (_receiveCmdMap.TryRemove(msgId, out var cmdSource))
                    cmdSource.SetResult(cmd);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keys are copied before the loop so entries can be removed during it. Each cancelled
        /// source makes its blocked Task.Wait throw AggregateException, which SendCommandSync turns
        /// into null.
        /// </summary>
        private void CancelAllSyncCommand()
        {
            try
            {
                foreach (var receiveCmd in _receiveCmdMap.Keys.ToList())
                    if (_receiveCmdMap.TryRemove(receiveCmd, out var res))
                        res.TrySetCanceled();
            }
            catch (Exception)
            {
            }
        }

        public bool Connect()
        {
            if (!CheckHost(_isDriverHost)) return false;
            return _pipeProxy.ConnectToHost();
        }

        public void Dispose()
        {
            if (_pipeProxy != null)
            {
                var pipeProxy = _pipeProxy;
                _pipeProxy = null;
                pipeProxy.OnMsg -= OnHostMessage;
                pipeProxy.DisconnectFromHost(false);
            }
        }

        /// <summary>
        /// Returns the first client process whose command line matches ClientArgsHost when a host
        /// is wanted, or does not match it otherwise. A null command line skips that process.
        /// </summary>
        private static Process GetStartedClient(bool isProcDriverHost)
        {
            var procs = Process.GetProcessesByName(DriverConst.ClientProcessName);
            if (procs != null && procs.Length < 1) return null;

            return procs.FirstOrDefault(x =>
            {
                var args = Utils.GetCommandLineWmi(x);
                if (args != null)
                {
                    var isHost = Regex.IsMatch(args, DriverConst.ClientArgsHost);
                    if (!isProcDriverHost) return !isHost;
                    return isHost;
                }

                return false;
            });
        }

        /// <summary>
        /// The first lookup runs without the mutex. Only when it finds nothing does the code take
        /// the global mutex, waiting up to 15000 ms, repeat the lookup and start a client, so
        /// callers sharing that mutex do not each launch one.
        /// </summary>
        private bool CheckHost(bool isDriverHost)
        {
            if (_hostProcess != null)
                return true;
            var hostProcess = GetStartedClient(isDriverHost);
            if (hostProcess == null)
            {
                using (var mutex = new GlobalMutex(DriverConst.StartUcMutexName))
                {
                    try
                    {
                        mutex.WaitOne(WaitTime - 5000);
                        hostProcess = GetStartedClient(isDriverHost);
                        _hostProcess = hostProcess ?? ClientStart(isDriverHost);
                        if (_hostProcess == null)
                            return false;
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
            else _hostProcess = hostProcess;

            // Exited fires only with EnableRaisingEvents set.
            _hostProcess.EnableRaisingEvents = true;
            _hostProcess.Exited += HostProcessOnExited;
            return _hostProcess != null;
        }

        /// <summary>
        /// Starts the executable hidden, with host or normal arguments. A missing file throws
        /// FileNotFoundException out of Connect.
        /// </summary>
        private static Process ClientStart(bool isDriverHost)
        {
            var args = isDriverHost ? DriverConst.ClientArgsHost : DriverConst.ClientArgsNormal;
            if (File.Exists(DriverConst.ClientFullPath))
            {
                var info = new ProcessStartInfo(DriverConst.ClientFullPath)
                {
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = args,
                    WorkingDirectory = DriverConst.ClientDir,
                };
                return Process.Start(info);
            }

            throw new FileNotFoundException("Не найден файл " + DriverConst.ClientFullPath);
        }

        /// <summary>
        /// Clearing _hostProcess makes Connected false, so the next Connect finds or starts a
        /// client again.
        /// </summary>
        private void HostProcessOnExited(object sender, EventArgs eventArgs)
        {
            if (_hostProcess == null) return;
            _hostProcess.Exited -= HostProcessOnExited;
            _hostProcess = null;
            CancelAllSyncCommand();
            OnHostClosed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Subscriptions go straight to PipeProxy, which raises the event with the new value
        /// whenever its connected flag changes.
        /// </summary>
        public event EventHandler<bool> OnHostConnected
        {
            add => _pipeProxy.OnHostConnected += value;
            remove => _pipeProxy.OnHostConnected -= value;
        }
    }
}
