namespace SecurOs.Messages.Messages
{
    using System;

    /// <summary>
    /// Базовый класс для сообщения
    /// </summary>
    public abstract class MessageBase
    {
        /// <summary>
        /// Id сообщения
        /// </summary>
        public uint ID { get; protected set; }

        /// <summary>
        /// GUID сообщения
        /// </summary>
        public Guid GUID { get; protected set; }

        /// <summary>
        /// Тип сообщения
        /// </summary>
        public MessageHelper.MessageType MessageType { get; protected set; }
    }
}
