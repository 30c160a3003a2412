using System;
using System.Threading;
using SecurOs.Messages.Messages;
using SecurOs.Messages.Messages.Commands;

namespace SecurOs.Transport
{
    /// <summary>
    /// Signature of handlers for messages that arrive from the server.
    /// </summary>
    public delegate void InputMessageDelegate(OutputMessage inputMessage);

    /// <summary>
    /// Transport to the console server; commands are sent either without waiting or while waiting
    /// for a reply.
    /// </summary>
    public interface IClientSender
    {
        /// <summary>
        /// Shows whether the connection to the server is currently up.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Ожидание доступности сервера
        /// </summary>
        /// <param name="timeMs"></param>
        /// <returns></returns>
        bool WaitForClientRun(int timeMs, CancellationToken token);

        /// <summary>
        /// Асинхронная отправка команды серверу
        /// </summary>
        /// <param name="command"></param>
        bool SendCommandAsync(InputCommandBase command);

        /// <summary>
        /// Синхронная отправка команды серверу (ожидание ответа)
        /// </summary>
        /// <param name="sendCmd"></param>
        /// <param name="token"></param>
        /// <param name="timeout">Макс. время ожидания ответа</param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T SendCommandSync<T>(InputCommandBase sendCmd, CancellationToken token = default(CancellationToken), int timeout = 20 * 1000) where T : OutputCommandBase;

        /// <summary>
        /// Синхронная отправка команды серверу (ожидание ответа)
        /// </summary>
        /// <param name="sendCmd"></param>
        /// <param name="token"></param>
        /// <param name="timeout">Макс. время ожидания ответа</param>
        /// <returns></returns>
        OutputCommandBase SendCommandSync(InputCommandBase sendCmd, CancellationToken token = default(CancellationToken), int timeout = 20 * 1000);

        /// <summary>
        /// Raised for each incoming message; DriverDevice subscribes in Initialize and unsubscribes
        /// in Done.
        /// </summary>
        event InputMessageDelegate OnMsgEvent;
        event EventHandler OnHostClosed;
        /// <summary>
        /// The bool argument carries the state of the connection.
        /// </summary>
        event EventHandler<bool> OnHostConnected;
    }
}
