/*
 * XML-serializable record of one recognized car plate under the root element CAR_PLATE. Its
 * attributes map onto the properties, with Time read as an XML date-time and cam-id as an integer.
 * The element text fills Image, which XmlSerializer handles as base64 binary.
 */
using System;
using System.Xml.Serialization;


namespace SecurOs.Client
{
    [XmlRoot(ElementName = "CAR_PLATE")]
    public class CarPlate 
    {
        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; }

        [XmlAttribute(AttributeName = "direction")]
        public string Direction { get; set; }

        [XmlAttribute(AttributeName = "cam-id")]
        public int Camid { get; set; }

        [XmlAttribute(AttributeName = "time")]
        public DateTime Time { get; set; }

        [XmlAttribute(AttributeName = "plate")]
        public string Plate { get; set; }

        [XmlAttribute(AttributeName = "plate_mask")]
        public string PlateMask { get; set; }

        [XmlText]
        public byte[] Image { get; set; } 
    }
}
