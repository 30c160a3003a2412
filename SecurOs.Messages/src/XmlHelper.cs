namespace SecurOs.Messages.Messages
{
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Класс предназначенный помочь  в сериализации и десриаизации данных
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// сериализация  
        /// </summary>
        /// <typeparam name="T">Тип данных массива байт</typeparam>
        /// <param name="toSerialize">массив данных</param>
        /// <returns>Сериализованный массив соообщенияй</returns>
        public static string SerializeObject<T>(T toSerialize)
        {
            // Uses the runtime type, so a derived instance is written as itself. A null argument
            // throws before anything is written.
            var xmlSerializer = new XmlSerializer(toSerialize.GetType());

            using (var textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, toSerialize);
                // The XML declaration names utf-16, taken from StringWriter's encoding.
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Десериализация 
        /// </summary>
        /// <typeparam name="T">Тип структуры которую необходимо получить</typeparam>
        /// <param name="toDeserialize">Сериализовання биs массива</param>
        /// <returns></returns>
        public static T DeserializeObject<T>(string toDeserialize)
        {
            // Deserializes as exactly T, so the root element must match what SerializeObject wrote
            // for that type.
            var xmlSerializer = new XmlSerializer(typeof(T));

            using (var textReader = new StringReader(toDeserialize))
            {
                return (T)xmlSerializer.Deserialize(textReader);
            }
        }
    }
}
