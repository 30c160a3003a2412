namespace SecurOs.Messages.Messages
{
    using Commands;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// Вспомогательный класс для обработки сообщений
    /// </summary>
    public static class MessageHelper
    {
        /// <summary>
        /// Built once when the type loads, and shared by MessageCore.ToString and
        /// GetMessageCore(string).
        /// </summary>
        public static XmlSerializer sr = XmlSerializer.FromTypes(new[] { typeof(MessageCore.MessageCore) })[0];

        /// <summary>
        /// Тип сообщения
        /// </summary>
        public enum MessageType
        {
            /// <summary>
            /// Получено
            /// </summary>
            Receive,

            /// <summary>
            /// Передано
            /// </summary>
            Transmit
        }

        /// <summary>
        /// Метод конвертации входной команды в карракс команду
        /// </summary>
        /// <param name="message">входящая команда</param>
        /// <returns>Калькасс команда</returns>
        public static MessageCore.MessageCore GetMessageCore(InputMessage message)
        {
            // Requests answer no earlier message, so RequestID is uint.MaxValue and RequestGUID is
            // Guid.Empty. CommandName is the enum member name, so renaming a CommandsType member
            // changes the name on the wire. Throws if message.Command is null.
            return new MessageCore.MessageCore
            {
                ID = message.ID,
                GUID = message.GUID,
                RequestGUID = System.Guid.Empty,
                RequestID = uint.MaxValue,
                CommandName = message.Command.Commands.ToString(),
                CommandParams = message.Command.CommandParams
            };
        }

        /// <summary>
        /// Метод возвращающий карракс команду из потока
        /// </summary>
        /// <param name="streamBody">Поток, который получен из потока</param>
        /// <returns>Карракс команда</returns>
        public static MessageCore.MessageCore GetMessageCore(string streamBody)
        {
            // Encodes with UTF-8, matching MessageCore.ToString.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(streamBody)))
            {
                return (MessageCore.MessageCore)sr.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Метод получения исходящей команды
        /// </summary>
        /// <param name="message">Карркас команды</param>
        /// <returns>Исходящая команда</returns>
        public static OutputMessage GetOutputMessage(MessageCore.MessageCore message)
        {
            // The received GUID is dropped, and OutputMessage creates a fresh one. If
            // GetOutputCommand returns something that is not an OutputCommandBase, the message is
            // still built, with Command null.
            return new OutputMessage(message.ID, message.RequestGUID, message.RequestID,
                CommandsHelper.GetOutputCommand(message.CommandName, message.CommandParams) as OutputCommandBase);
        }
    }
}
