/*
 * Describes a Machine element whose code, description and two integer counts, NumberIn and
 * NumberOut, are all written as attributes.
 */
namespace CyroNor.Kodak.Export
{
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "Machine")]
    public class Machine
    {
        [XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }
        [XmlAttribute(AttributeName = "Description")]
        public string Description { get; set; }
        [XmlAttribute(AttributeName = "NumberIn")]
        public int NumberIn { get; set; }
        [XmlAttribute(AttributeName = "NumberOut")]
        public int NumberOut { get; set; }
    }
}
