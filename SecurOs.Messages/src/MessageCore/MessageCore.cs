namespace SecurOs.Messages.Messages.MessageCore
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// Команда которая передаеться в драйвер
    /// </summary>
    [XmlRoot]
    public class MessageCore
    {
        /// <summary>
        /// ID сообщения
        /// </summary>
        [XmlAttribute]
        public uint ID { get; set; }

        /// <summary>
        /// GUID сообщения
        /// </summary>
        [XmlAttribute]
        public Guid GUID { get; set; }

        /// <summary>
        /// Имя команды
        /// </summary>
        [XmlAttribute]
        public string CommandName { get; set; }

        /// <summary>
        /// Параметры команды 
        /// </summary>
        public CommandParamsDictionary<string, object> CommandParams { get; set; }

        /// <summary>
        /// ID сообщения запроса
        /// </summary>
        [XmlAttribute]
        public uint RequestID { get; set; }

        /// <summary>
        /// GUID сообщения запроса
        /// </summary>
        [XmlAttribute]
        public Guid RequestGUID { get; set; }

        /// <summary>
        /// Переопределенна метод возвращающий сериализованный класс команды
        /// </summary>
        /// <returns>сериализованный класс команды</returns>
        public override string ToString()
        {
            string result;
            using (var memoryStream = new MemoryStream())
            {
                // Uses the one MessageCore serializer held by MessageHelper, which
                // GetMessageCore(string) also reads with. Attribute changes on this class
                // therefore affect both directions at once.
                MessageHelper.sr.Serialize(memoryStream, this);
                // The serializer writes UTF-8, which GetMessageCore(string) turns the text back
                // into, so the encoding here and there must change together.
                result = Encoding.UTF8.GetString(memoryStream.ToArray());
            }

            return result;
        }
    }
}
