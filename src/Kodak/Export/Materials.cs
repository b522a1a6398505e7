/*
 * Wrapper element holding one Material child; it carries no list.
 */
namespace CyroNor.Kodak.Export
{
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "Materials")]
    public class Materials
    {
        [XmlElement(ElementName = "Material")]
        public Material Material { get; set; }
    }
}
