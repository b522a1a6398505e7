/*
 * Wrapper element holding a single Paint child, not a list.
 */
namespace CyroNor.Kodak.Export
{
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "Paints")]
    public class Paints
    {
        [XmlElement(ElementName = "Paint")]
        public Paint Paint { get; set; }
    }
}
