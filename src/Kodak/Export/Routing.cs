/*
 * Describes one routing step. Sequence is written as an attribute on the Routing element, while
 * Machine and the Materials, Inks and Paints wrappers nest as child elements.
 */
namespace CyroNor.Kodak.Export
{
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "Routing")]
    public class Routing
    {
        [XmlElement(ElementName = "Machine")]
        public Machine Machine { get; set; }
        [XmlAttribute(AttributeName = "Sequence")]
        public int Sequence { get; set; }
        [XmlElement(ElementName = "Materials")]
        public Materials Materials { get; set; }
        [XmlElement(ElementName = "Inks")]
        public Inks Inks { get; set; }
        [XmlElement(ElementName = "Paints")]
        public Paints Paints { get; set; }
    }
}
