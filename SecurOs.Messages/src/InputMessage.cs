/*
 * Wraps an InputCommandBase with a message ID and GUID for sending; MessageHelper.GetMessageCore
 * reads these to build the serialized MessageCore.
 */
namespace SecurOs.Messages.Messages
{
    using SecurOs.Messages.Messages.Commands;

    /// <summary>
    /// Входящее сообщение
    /// </summary>
    public class InputMessage : MessageBase
    {
        /// <inheritdoc />
        public InputMessage()
        { }

        /// <inheritdoc />
        public InputMessage(uint id, System.Guid guid, InputCommandBase command) : this()
        {
            ID = id;
            // Set to Transmit here; the parameterless constructor leaves it at the enum default,
            // Receive.
            MessageType = MessageHelper.MessageType.Transmit;
            Command = command;
            GUID = guid;
        }

        public InputCommandBase Command { get; private set; }
    }
}
