/*
 * Describes one Ink element whose four values are all written as XML attributes rather than child
 * elements. Sequence is an int, so it is always written, zero included.
 */
namespace CyroNor.Kodak.Export
{
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "Ink")]
    public class Ink
    {
        [XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }
        [XmlAttribute(AttributeName = "ExternalCode")]
        public string ExternalCode { get; set; }
        [XmlAttribute(AttributeName = "Description")]
        public string Description { get; set; }
        [XmlAttribute(AttributeName = "Sequence")]
        public int Sequence { get; set; }
    }
}
