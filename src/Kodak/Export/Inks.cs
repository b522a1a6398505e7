/*
 * Wrapper element holding a single Ink child, not a list.
 */
namespace CyroNor.Kodak.Export
{
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "Inks")]
    public class Inks
    {
        [XmlElement(ElementName = "Ink")]
        public Ink Ink { get; set; }
    }
}
