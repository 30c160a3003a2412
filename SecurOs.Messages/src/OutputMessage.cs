namespace SecurOs.Messages.Messages
{
    using Commands;
    using System;

    /// <summary>
    /// Исходящее сообщение
    /// </summary>
    public class OutputMessage : MessageBase
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public OutputMessage()
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">ID сообщения</param>
        /// <param name="inputMessageGuid">GUID сообщения</param>
        /// <param name="inputMessageID">ID сообщения запроса</param>
        /// <param name="command">Исходящая команда</param>
        public OutputMessage(uint id, Guid inputMessageGuid, uint inputMessageID, OutputCommandBase command) : this()
        {
            // A reply gets its own fresh GUID. The request's GUID is kept in RequestGUID instead.
            GUID = Guid.NewGuid();
            ID = id;
            // Replies are marked Receive, the opposite of InputMessage's Transmit.
            MessageType = MessageHelper.MessageType.Receive;
            Command = command;
            // RequestID and RequestGUID tie this reply to the input message that caused it.
            RequestID = inputMessageID;
            RequestGUID = inputMessageGuid;
        }

        /// <summary>
        /// Команда
        /// </summary>
        public OutputCommandBase Command { get; private set; }

        /// <summary>
        /// ID запрашиваемого сообщения
        /// </summary>
        public uint RequestID { get; private set; }

        /// <summary>
        /// GUID запрашиваемого сообщения
        /// </summary>
        public Guid RequestGUID { get; private set; }
    }
}
