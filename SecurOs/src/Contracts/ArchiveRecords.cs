/*
 * XML shapes for a list of archive-info elements whose from and to attributes are kept as text.
 * Start and Stop parse that text on every read using the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
namespace SecurOs.Contracts
{
    [XmlRoot(ElementName = "archive-info")]
    public class ArchiveRecordInfo
    {
        [XmlAttribute(AttributeName = "from")]
        public string From { get; set; }
        [XmlAttribute(AttributeName = "to")]
        public string To { get; set; }

        /// <summary>
        /// The text must match yyyy-MM-dd HH:mm:ss exactly. A value that is missing its seconds
        /// throws FormatException, and a null From throws ArgumentNullException.
        /// </summary>
        public DateTime Start => DateTime.ParseExact(From, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        public DateTime Stop => DateTime.ParseExact(To, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    }
    [XmlRoot(ElementName = "list")]
    public class ArchiveRecords
    {
        [XmlElement(ElementName = "archive-info")]
        public List<ArchiveRecordInfo> ArchiveInfos { get; set; }
    }

}
