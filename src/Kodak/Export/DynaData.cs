/*
 * Root element that pairs one Customer and one Bom, each written as a child element under its own
 * name.
 */
namespace CyroNor.Kodak.Export
{
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "DynaData")]
    public class DynaData
    {
        [XmlElement(ElementName = "Customer")]
        public Customer Customer { get; set; }
        [XmlElement(ElementName = "Bom")]
        public Bom Bom { get; set; }
    }
    
}
