/*
 * Converts objects to and from XML strings in memory with XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;

namespace SecurOs.LocalSettings
{
    internal static class XmlHelper
    {
        public static string SerializeObject<T>(T toSerialize)
        {
            // Uses the runtime type rather than T, so a derived object is written with its own
            // members; a null argument throws here.
            XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());

            using (StringWriter textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, toSerialize);
                return textWriter.ToString();
            }
        }

        public static T DeserializeObject<T>(string toDeserialize)
        {
            // Deserializes as T, so the root element must match what XmlSerializer expects for T.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (StringReader textReader = new StringReader(toDeserialize))
            {
                return (T)xmlSerializer.Deserialize(textReader);
            }
        }
    }
}
